// ReSharper disable InconsistentNaming
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

#endregion

/// <summary>
/// Holds one refund against an order payment: the amounts refunded, rounded and refunded as tip,
/// its reference and time, its status, an alternative payment method, and external identifiers.
/// </summary>
[ProtoContract]
public class OrderPaymentRefund : IMessageQueueDto
{
    /// <summary>
    /// The parameters run in a different order from the protobuf tags; for example, refundedAt is
    /// sixth here but uses tag 2. Check tags against the properties, not against this parameter
    /// list.
    /// </summary>
    public OrderPaymentRefund(
        Guid id,
        decimal refundAmount,
        decimal roundingAmount,
        decimal tipRefundAmount,
        Guid refundReference,
        DateTime? refundedAt,
        OrderPaymentStatuses status,
        PaymentMethod alternativePaymentMethod,
        string externalReference,
        string externalIdentifier)
    {
        Id = id;
        RefundAmount = refundAmount;
        RoundingAmount = roundingAmount;
        RefundReference = refundReference;
        TipRefundAmount = tipRefundAmount;
        RefundedAt = refundedAt;
        Status = status;
        AlternativePaymentMethod = alternativePaymentMethod;
        ExternalReference = externalReference;
        ExternalIdentifier = externalIdentifier;
    }

    public OrderPaymentRefund()
    { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime? RefundedAt { get; set; }

    [ProtoMember(3)]
    public decimal RefundAmount { get; set; }

    [ProtoMember(4)]
    public decimal RoundingAmount { get; set; }

    [ProtoMember(5)]
    public decimal TipRefundAmount { get; set; }

    /// <summary>
    /// This shares the OrderPaymentStatuses enum with OrderPayment.Status.
    /// </summary>
    [ProtoMember(6)]
    public OrderPaymentStatuses Status { get; set; }

    [ProtoMember(7)]
    public Guid RefundReference { get; set; }

    [ProtoMember(8)]
    public PaymentMethod AlternativePaymentMethod { get; set; }

    [ProtoMember(9)]
    public string ExternalReference { get; set; }

    [ProtoMember(10)]
    public string ExternalIdentifier { get; set; }

    /// <summary>
    /// The version is fixed at 1.0.
    /// </summary>
    public Version GetDtoVersion() => new(1, 0);
}
