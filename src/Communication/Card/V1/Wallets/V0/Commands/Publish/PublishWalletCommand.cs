/*
 * Protobuf-net request to publish wallets for a paid check within a tenant, reusing the CheckModel
 * type from the gift card publish namespace, with the order number and payment time.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Publish;

[ProtoContract]
public class PublishWalletCommand(Guid tenantId, CheckModel check, long orderNo, DateTime paidAt)
{
    private PublishWalletCommand() : this(default, default!, default, default)
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; } = tenantId;

    [ProtoMember(2)]
    public CheckModel Check { get; private set; } = check;

    [ProtoMember(3)]
    public long OrderNo { get; private set; } = orderNo;

    [ProtoMember(4)]
    public DateTime PaidAt { get; private set; } = paidAt;
}
