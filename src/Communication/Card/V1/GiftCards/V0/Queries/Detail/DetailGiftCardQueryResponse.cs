/*
 * Returns the GiftCardModel found by id. Unlike the command messages, its GiftCard setter is
 * public, so callers can replace the card.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.Detail;

[ProtoContract]
public class DetailGiftCardQueryResponse
{
    public DetailGiftCardQueryResponse(GiftCardModel giftCard)
    {
        GiftCard = giftCard;
    }

    private DetailGiftCardQueryResponse()
    {
    }

    [ProtoMember(1)]
    public GiftCardModel GiftCard { get; set; }
}
