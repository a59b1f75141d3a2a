/*
 * Wraps the GiftCardModel the service returns after updating a draft, as protobuf-net field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UpdateDraft;

[ProtoContract]
public class UpdateDraftGiftCardCommandResponse
{
    public UpdateDraftGiftCardCommandResponse(GiftCardModel giftCard)
    {
        GiftCard = giftCard;
    }

    private UpdateDraftGiftCardCommandResponse()
    {
    }

    [ProtoMember(1)]
    public GiftCardModel GiftCard { get; private set; }
}
