/*
 * Records one payment on a reservation check: its id, amount and refunded amount, status and
 * provider enums, and an optional completion time.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckPayment
{
    public ReservationCheckPayment(
        Guid paymentId,
        decimal amount,
        decimal refundedAmount,
        Enums.CheckPaymentStatuses status,
        Enums.PaymentProviderType provider,
        DateTime? completedAt)
    {
        PaymentId = paymentId;
        Amount = amount;
        RefundedAmount = refundedAmount;
        Status = status;
        Provider = provider;
        CompletedAt = completedAt;
    }

    private ReservationCheckPayment()
    {
    }

    [ProtoMember(1)]
    public Guid PaymentId { get; private set; }

    [ProtoMember(2)]
    public decimal Amount { get; private set; }

    /// <summary>
    /// Kept beside Amount rather than subtracted from it: a payment of 100 with 30 refunded is sent
    /// as 100 and 30, and any net figure is left to the reader.
    /// </summary>
    [ProtoMember(3)]
    public decimal RefundedAmount { get; private set; }

    [ProtoMember(4)]
    public Enums.CheckPaymentStatuses Status { get; private set; }

    [ProtoMember(5)]
    public Enums.PaymentProviderType Provider { get; private set; }

    [ProtoMember(6)]
    public DateTime? CompletedAt { get; private set; }
}
