/*
 * Reports a refund on a reservation check: the check id, the original payment id, the new refund
 * payment id, the refunded amount, an optional refund time and a status from CheckPaymentStatuses.
 * RefundedAt is nullable, so a response can carry a status without a time.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RefundReservationPayment;

[ProtoContract]
public class RefundReservationPaymentCommandResponse
{
    public RefundReservationPaymentCommandResponse(
        Guid checkId,
        Guid paymentId,
        Guid refundPaymentId,
        decimal amount,
        DateTime? refundedAt,
        CheckPaymentStatuses status)
    {
        CheckId = checkId;
        PaymentId = paymentId;
        RefundPaymentId = refundPaymentId;
        Amount = amount;
        RefundedAt = refundedAt;
        Status = status;
    }

    private RefundReservationPaymentCommandResponse()
    {
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public Guid PaymentId { get; private set; }
    [ProtoMember(3)] public Guid RefundPaymentId { get; private set; }
    [ProtoMember(4)] public decimal Amount { get; private set; }
    [ProtoMember(5)] public DateTime? RefundedAt { get; private set; }
    [ProtoMember(6)] public CheckPaymentStatuses Status { get; private set; }
}
