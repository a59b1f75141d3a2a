using MediatR;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.CreateDraft;

/// <summary>
/// Reply that carries the draft card that was created.
/// </summary>
[ProtoContract]
public class CreateDraftGiftCardCommandResponse
{
    public CreateDraftGiftCardCommandResponse(GiftCardModel giftCard)
    {
        GiftCard = giftCard;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private CreateDraftGiftCardCommandResponse()
    {
    }

    /// <summary>
    /// The card arrives as field 1.
    /// </summary>
    [ProtoMember(1)]
    public GiftCardModel GiftCard { get; private set; }
}
