/*
 * Protobuf-net request to confirm a wallet top-up, naming the same outlet, check and payment IDs
 * and provider type used to cancel one.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.ConfirmTopUp;

[ProtoContract]
public class ConfirmTopUpWalletCommand(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType)
{
    /// <summary>
    /// Every parameter is a value type, so plain default suffices and no member is null on the
    /// serializer's instance.
    /// </summary>
    private ConfirmTopUpWalletCommand() : this(default, default, default, default)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(2)]
    public Guid CheckId { get; private set; } = checkId;

    [ProtoMember(3)]
    public Guid PaymentId { get; private set; } = paymentId;

    [ProtoMember(4)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;
}
