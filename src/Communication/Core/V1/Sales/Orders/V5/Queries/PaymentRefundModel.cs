/*
 * Read model for one refund against a payment. It holds the refunded amount, the rounding and the
 * tip refunded, a status, references, and whether the refund was printed. PaymentId holds the id
 * of the payment it belongs to. As in PaymentModel, values are set only by the constructor or by
 * the serializer through the private one.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class PaymentRefundModel
{
    public PaymentRefundModel(Guid id,
        DateTime? refundedAt,
        Money refundAmount,
        Money roundingAmount,
        Guid paymentId,
        OrderPaymentStatuses status,
        Guid refundReference,
        Money tipRefundAmount,
        string? externalReference,
        string? externalIdentifier,
        bool isRefundPrinted)
    {
        Id = id;
        RefundedAt = refundedAt;
        RefundAmount = refundAmount;
        RoundingAmount = roundingAmount;
        PaymentId = paymentId;
        Status = status;
        RefundReference = refundReference;
        TipRefundAmount = tipRefundAmount;
        ExternalReference = externalReference;
        ExternalIdentifier = externalIdentifier;
        IsRefundPrinted = isRefundPrinted;
    }
    
    private PaymentRefundModel() { }
    
    [ProtoMember(1)]
    public Guid Id { get; private set; }

    /// <summary>
    /// RefundedAt is nullable and is null whenever the field is not sent.
    /// </summary>
    [ProtoMember(2)]
    public DateTime? RefundedAt { get; private set; }

    [ProtoMember(3)]
    public Money RefundAmount { get; private set; }

    [ProtoMember(4)]
    public Money RoundingAmount { get; private set; }

    [ProtoMember(5)]
    public Guid PaymentId { get; private set; }

    [ProtoMember(6)]
    public OrderPaymentStatuses Status { get; private set; }

    [ProtoMember(7)]
    public Guid RefundReference { get; private set; }
    
    [ProtoMember(8)]
    public Money TipRefundAmount { get; private set; }

    [ProtoMember(9)]
    public string? ExternalReference { get; private set; }

    [ProtoMember(10)]
    public string? ExternalIdentifier { get; private set; }
    
    /// <summary>
    /// When this field is absent on the wire, the bool keeps its default of false.
    /// </summary>
    [ProtoMember(11)]
    public bool IsRefundPrinted { get; private set; }
}
