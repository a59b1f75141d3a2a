/*
 * Reply returning the WalletModel after the link change; Wallet starts null on the serializer's
 * instance.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ManageWalletLinks;

[ProtoContract]
public class ManageWalletLinkCommandResponse(WalletModel wallet)
{
    private ManageWalletLinkCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public WalletModel Wallet { get; private set; } = wallet;
}
