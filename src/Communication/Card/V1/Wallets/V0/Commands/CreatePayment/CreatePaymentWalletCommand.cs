/*
 * Protobuf-net request to take a payment from a wallet, giving outlet, optional wallet, amount,
 * tenant user, order number, provider type, check and payment IDs. The tag numbers, not the
 * parameter order, fix each member's wire identity.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment;

[ProtoContract]
public class CreatePaymentWalletCommand(Guid outletId, Guid? walletId, ValueObjects.Money payment,
    Guid tenantUserId, long orderNumber, WalletProviderTypes walletProviderType, Guid checkId, Guid paymentId)
{
    /// <summary>
    /// Passes default for all eight parameters, leaving Payment null and WalletId without a value
    /// until deserialization assigns them.
    /// </summary>
    private CreatePaymentWalletCommand() : this(default, default, default!, default, default, default, default, default)
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; } = outletId;

    /// <summary>
    /// Nullable; a null here is simply not written to the stream.
    /// </summary>
    [ProtoMember(2)]
    public Guid? WalletId { get; private set; } = walletId;

    [ProtoMember(3)]
    public ValueObjects.Money Payment { get; private set; } = payment;

    [ProtoMember(4)]
    public Guid TenantUserId { get; private set; } = tenantUserId;

    [ProtoMember(5)]
    public long OrderNumber { get; private set; } = orderNumber;

    [ProtoMember(6)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;

    [ProtoMember(7)]
    public Guid CheckId { get; private set; } = checkId;

    [ProtoMember(8)]
    public Guid PaymentId { get; private set; } = paymentId;
}
