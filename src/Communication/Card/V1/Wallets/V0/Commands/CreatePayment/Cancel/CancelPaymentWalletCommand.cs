/*
 * Protobuf-net request to cancel a wallet payment by outlet, check and payment IDs plus the
 * provider type, with the same four members and tags as CancelTopUpWalletCommand.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment.Cancel;

[ProtoContract]
public class CancelPaymentWalletCommand(Guid outletId, Guid checkId, Guid paymentId, WalletProviderTypes walletProviderType)
{
    /// <summary>
    /// All four members are value types, so the serializer's instance starts with empty GUIDs and
    /// the enum's zero value.
    /// </summary>
    private CancelPaymentWalletCommand() : this(default, default, default, default)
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
