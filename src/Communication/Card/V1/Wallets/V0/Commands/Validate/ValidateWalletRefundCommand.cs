/*
 * Protobuf-net request to check whether a refund is allowed for one wallet within a tenant.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;

[ProtoContract]
public class ValidateWalletRefundCommand(Guid tenantId, Guid walletId)
{
    private ValidateWalletRefundCommand() : this(default, default)
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; } = tenantId;

    [ProtoMember(2)]
    public Guid WalletId { get; private set; } = walletId;
}
