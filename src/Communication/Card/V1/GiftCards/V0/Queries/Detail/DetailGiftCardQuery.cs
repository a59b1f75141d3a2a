/*
 * Looks up one gift card by tenant and card id, as protobuf-net fields 1 and 2.
 * GiftCardClient.GetGiftCardByIdAsync builds this query.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.Detail;

[ProtoContract]
public class DetailGiftCardQuery
{
    public DetailGiftCardQuery(
        Guid tenantId,
        Guid giftCardId)
    {
        TenantId = tenantId;
        GiftCardId = giftCardId;
    }

    private DetailGiftCardQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }
}
