/*
 * Request to create a draft gift card for an outlet, with a card number, its number type and an
 * amount. The setters are private, so after construction only protobuf-net assigns them, through
 * the private parameterless constructor. Field numbers 1 to 4 fix the wire layout.
 */
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.CreateDraft;

[ProtoContract]
public class CreateDraftGiftCardCommand
{
    public CreateDraftGiftCardCommand(Guid outletId, string giftCardNumber, CardNumberTypes giftCardNumberType, Money amount)
    {
        OutletId = outletId;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        Amount = amount;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private CreateDraftGiftCardCommand()
    {
    }
    
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public string GiftCardNumber { get; private set; }

    [ProtoMember(3)]
    public CardNumberTypes GiftCardNumberType { get; private set; }

    [ProtoMember(4)]
    public Money Amount { get; private set; }
}
