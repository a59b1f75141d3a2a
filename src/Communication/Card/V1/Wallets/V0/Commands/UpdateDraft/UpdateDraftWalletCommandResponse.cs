/*
 * Reply returning the updated draft as a WalletModel, null on the serializer's instance until tag
 * 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDraft;

[ProtoContract]
public class UpdateDraftWalletCommandResponse(WalletModel wallet)
{
    private UpdateDraftWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public WalletModel Wallet { get; private set; } = wallet;
}
