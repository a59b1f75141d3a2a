/*
 * Protobuf-net request to unpublish a set of wallets within one tenant by their IDs.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UnPublish;

[ProtoContract]
public class UnPublishWalletCommand(Guid tenantId, List<Guid> walletIds)
{
    private UnPublishWalletCommand() : this(default, default!)
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; } = tenantId;

    /// <summary>
    /// An empty list writes nothing, so the receiver may see null here rather than an empty list.
    /// </summary>
    [ProtoMember(2)]
    public List<Guid> WalletIds { get; private set; } = walletIds;
}
