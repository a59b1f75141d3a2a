/*
 * Protobuf-net request that pairs an existing wallet, by ID and outlet, with another wallet given
 * by its number string.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ManageWalletLinks;

[ProtoContract]
public class ManageWalletLinkCommand(Guid outletId, Guid walletId, string linkingWalletNumber)
{
    private ManageWalletLinkCommand() : this(default, default, default!)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(2)]
    public Guid WalletId { get; private set; } = walletId;

    /// <summary>
    /// Null on the serializer's instance until tag 3 is read.
    /// </summary>
    [ProtoMember(3)]
    public string LinkingWalletNumber { get; private set; } = linkingWalletNumber;
}
