/*
 * Carries a change to a draft gift card: the outlet, the draft's id, and the new number, number
 * type and amount, as protobuf-net fields 1 to 5. The field numbers, not the property names,
 * identify each value on the wire, so changing a number breaks the match with the other side.
 */
using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UpdateDraft;

[ProtoContract]
public class UpdateDraftGiftCardCommand
{
    public UpdateDraftGiftCardCommand(
        Guid outletId,
        Guid giftCardId,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        Money amount)
    {
        OutletId = outletId;
        GiftCardId = giftCardId;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        Amount = amount;
    }

    /// <summary>
    /// protobuf-net uses this private parameterless constructor to create the object before filling
    /// the private setters.
    /// </summary>
    private UpdateDraftGiftCardCommand()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(3)]
    public string GiftCardNumber { get; private set; }

    [ProtoMember(4)]
    public CardNumberTypes GiftCardNumberType { get; private set; }

    [ProtoMember(5)]
    public Money Amount { get; private set; }
}
