/*
 * Requests a refund of a payment on a reservation check, giving the payment id, the amount, the
 * tenant user who issues it, a reason and an idempotency key. The public constructor sets all nine
 * values, and protobuf-net uses the private constructor and private setters when reading it back.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RefundReservationPayment;

[ProtoContract]
public class RefundReservationPaymentCommand
{
    public RefundReservationPaymentCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid paymentId,
        decimal amount,
        Guid tenantUserId,
        string reason,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        PaymentId = paymentId;
        Amount = amount;
        TenantUserId = tenantUserId;
        Reason = reason;
        IdempotencyKey = idempotencyKey;
    }

    private RefundReservationPaymentCommand()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public Guid PaymentId { get; private set; }
    [ProtoMember(6)] public decimal Amount { get; private set; }
    [ProtoMember(7)] public Guid TenantUserId { get; private set; }
    /// <summary>
    /// protobuf-net does not write a null reason, and it reads back as null.
    /// </summary>
    [ProtoMember(8)] public string? Reason { get; private set; }
    [ProtoMember(9)] public string IdempotencyKey { get; private set; }
}
