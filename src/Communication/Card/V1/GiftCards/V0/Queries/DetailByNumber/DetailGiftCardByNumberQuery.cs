/*
 * Looks up one gift card by tenant and card number string instead of by id, as protobuf-net fields
 * 1 and 2. GiftCardClient.GetDetailByNumberAsync builds this query.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.DetailByNumber;

[ProtoContract]
public class DetailGiftCardByNumberQuery
{
    public DetailGiftCardByNumberQuery(
        Guid tenantId, 
        string giftCardNumber)
    {
        TenantId = tenantId;
        GiftCardNumber = giftCardNumber;
    }

    private DetailGiftCardByNumberQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }
    [ProtoMember(2)]
    public string GiftCardNumber { get; private set; }
}
