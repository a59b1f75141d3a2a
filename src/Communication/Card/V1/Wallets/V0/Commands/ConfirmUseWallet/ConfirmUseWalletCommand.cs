/*
 * Protobuf-net message that names an outlet, a transaction ID and a wallet provider type for
 * confirming a wallet use.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;

[ProtoContract]
public class ConfirmUseWalletCommand(Guid outletId, string transactionId, WalletProviderTypes walletProviderType)
{
    /// <summary>
    /// Parameterless constructor for the serializer; TransactionId stays null until the wire data
    /// sets it.
    /// </summary>
    private ConfirmUseWalletCommand() : this(default, default!, default)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(2)]
    public string TransactionId { get; private set; } = transactionId;

    [ProtoMember(3)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;
}
