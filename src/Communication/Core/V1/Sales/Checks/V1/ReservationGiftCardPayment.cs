/*
 * Describes a gift card applied to a reservation check: the operation, card and payment ids, the
 * amount paid and the visit credit, the refunded and returned amounts, a confirmation flag, a
 * payment status, and an optional return deadline.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public sealed class ReservationGiftCardPayment
{
    /// <summary>
    /// returnValidUntil is the only optional parameter and defaults to null.
    /// </summary>
    public ReservationGiftCardPayment(
        Guid operationId,
        Guid giftCardId,
        Guid paymentId,
        decimal paymentAmount,
        decimal visitCredit,
        decimal refundedAmount,
        decimal returnedVisitCredit,
        bool isConfirmed,
        CheckPaymentStatuses status,
        DateTime? returnValidUntil = null)
    {
        OperationId = operationId;
        GiftCardId = giftCardId;
        PaymentId = paymentId;
        PaymentAmount = paymentAmount;
        VisitCredit = visitCredit;
        RefundedAmount = refundedAmount;
        ReturnedVisitCredit = returnedVisitCredit;
        IsConfirmed = isConfirmed;
        Status = status;
        ReturnValidUntil = returnValidUntil;
    }

    private ReservationGiftCardPayment()
    {
    }

    [ProtoMember(1)]
    public Guid OperationId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(3)]
    public Guid PaymentId { get; private set; }

    [ProtoMember(4)]
    public decimal PaymentAmount { get; private set; }

    /// <summary>
    /// The four amounts are independent decimals; none is computed from another in this class.
    /// </summary>
    [ProtoMember(5)]
    public decimal VisitCredit { get; private set; }

    [ProtoMember(6)]
    public decimal RefundedAmount { get; private set; }

    [ProtoMember(7)]
    public decimal ReturnedVisitCredit { get; private set; }

    /// <summary>
    /// IsConfirmed and Status are stored separately, so a reader receives both as sent rather than
    /// one derived from the other.
    /// </summary>
    [ProtoMember(8)]
    public bool IsConfirmed { get; private set; }

    [ProtoMember(9)]
    public CheckPaymentStatuses Status { get; private set; }

    [ProtoMember(10)]
    public DateTime? ReturnValidUntil { get; private set; }
}
