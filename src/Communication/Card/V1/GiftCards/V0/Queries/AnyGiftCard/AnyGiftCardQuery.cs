/*
 * Asks whether a tenant has any gift card. It sends only the tenant id, as protobuf-net field 1.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.AnyGiftCard;

[ProtoContract]
public class AnyGiftCardQuery
{
    public AnyGiftCardQuery(Guid tenantId)
    {
        TenantId = tenantId;
    }

    private AnyGiftCardQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }
}
