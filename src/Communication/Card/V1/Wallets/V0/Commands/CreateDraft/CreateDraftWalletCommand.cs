/*
 * Protobuf-net request to create a draft wallet for an outlet from a wallet number and the type of
 * that number.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreateDraft;

[ProtoContract]
public class CreateDraftWalletCommand(Guid outletId, string walletNumber, WalletNumberTypes walletNumberType)
{
    private CreateDraftWalletCommand() : this(default, default!, default)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(2)]
    public string WalletNumber { get; private set; } = walletNumber;

    /// <summary>
    /// The enum goes on the wire as its integer value, so renumbering WalletNumberTypes changes
    /// what receivers read.
    /// </summary>
    [ProtoMember(3)]
    public WalletNumberTypes WalletNumberType { get; private set; } = walletNumberType;
}
