/*
 * Reply carrying the WalletModel for the created draft; the serializer's constructor leaves Wallet
 * null until tag 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreateDraft;

[ProtoContract]
public class CreateDraftWalletCommandResponse(WalletModel wallet)
{
    private CreateDraftWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public WalletModel Wallet { get; private set; } = wallet;
}
