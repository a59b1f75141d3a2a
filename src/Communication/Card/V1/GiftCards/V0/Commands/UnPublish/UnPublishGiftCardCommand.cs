/*
 * Request naming a tenant and the gift card ids to unpublish. protobuf-net serializes TenantId as
 * field 1 and GiftCardIds as field 2.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UnPublish;

[ProtoContract]
public class UnPublishGiftCardCommand
{
    public UnPublishGiftCardCommand(Guid tenantId, List<Guid> giftCardIds)
    {
        TenantId = tenantId;
        GiftCardIds = giftCardIds;
    }

    private UnPublishGiftCardCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public List<Guid> GiftCardIds { get; private set; }
}
