/*
 * Returns the GiftCardModel found by card number in field 1. Like the by-id response, its setter
 * is public.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.DetailByNumber;

[ProtoContract]
public class DetailGiftCardByNumberQueryResponse
{
    public DetailGiftCardByNumberQueryResponse(GiftCardModel giftCard)
    {
        GiftCard = giftCard;
    }

    private DetailGiftCardByNumberQueryResponse()
    {
    }

    [ProtoMember(1)]
    public GiftCardModel GiftCard { get; set; }
}
