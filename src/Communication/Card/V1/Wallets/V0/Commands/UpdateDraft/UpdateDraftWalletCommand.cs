/*
 * Protobuf-net request to update a draft wallet, adding the draft's ID to the outlet, wallet
 * number and number type that CreateDraftWalletCommand sends.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDraft;

[ProtoContract]
public class UpdateDraftWalletCommand(Guid draftId, Guid outletId, string walletNumber, WalletNumberTypes walletNumberType)
{
    private UpdateDraftWalletCommand() : this(default, default, default!, default)
    {
    }

    /// <summary>
    /// Tags shift by one against CreateDraftWalletCommand because DraftId takes tag 1; OutletId is
    /// tag 2 here.
    /// </summary>
    [ProtoMember(1)]
    public Guid DraftId { get; private set; } = draftId;

    [ProtoMember(2)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(3)]
    public string WalletNumber { get; private set; } = walletNumber;

    [ProtoMember(4)]
    public WalletNumberTypes WalletNumberType { get; private set; } = walletNumberType;
}
