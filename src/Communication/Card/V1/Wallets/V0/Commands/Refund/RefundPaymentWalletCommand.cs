/*
 * Protobuf-net request to refund a wallet payment for a tenant and outlet. Only TenantId,
 * OutletId, RefundAmount and WalletProviderType are declared non-nullable; the other five members
 * may be null and are then left out of the stream.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;


namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Refund;

[ProtoContract]
public class RefundPaymentWalletCommand(Guid tenantId, Guid? walletId, Guid outletId, Guid? orderId, string? transactionId,
    string? message, ValueObjects.Money refundAmount, string? externalRefundReference, WalletProviderTypes walletProviderType)
{
    /// <summary>
    /// Only RefundAmount needs default! because it is the one non-nullable reference parameter;
    /// nullable strings and GUIDs take plain default.
    /// </summary>
    private RefundPaymentWalletCommand() : this(default, default, default, default, default, default, default!, default, default)
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; } = tenantId;

    [ProtoMember(2)]
    public Guid? WalletId { get; private set; } = walletId;

    [ProtoMember(3)]
    public Guid OutletId { get; private set; } = outletId;

    [ProtoMember(4)]
    public Guid? OrderId { get; private set; } = orderId;

    [ProtoMember(5)]
    public string? TransactionId { get; private set; } = transactionId;

    [ProtoMember(6)]
    public string? Message { get; private set; } = message;

    /// <summary>
    /// Declared non-nullable but null on the serializer's instance until tag 7 is read.
    /// </summary>
    [ProtoMember(7)]
    public ValueObjects.Money RefundAmount { get; private set; } = refundAmount;

    [ProtoMember(8)]
    public string? ExternalRefundReference { get; private set; } = externalRefundReference;

    [ProtoMember(9)]
    public WalletProviderTypes WalletProviderType { get; private set; } = walletProviderType;
}
