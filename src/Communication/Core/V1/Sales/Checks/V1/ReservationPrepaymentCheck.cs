/*
 * Describes a prepayment check tied to a reservation: its check id, serial and reference numbers,
 * the amount with its currency, the payment time and the payment id. It appears in the
 * PrepaymentChecks list of ReservationCheckQueryResponse.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationPrepaymentCheck
{
    public ReservationPrepaymentCheck(
        Guid checkId,
        long serialNumber,
        long referenceNumber,
        decimal amount,
        string currency,
        DateTime paidAt,
        Guid paymentId)
    {
        CheckId = checkId;
        SerialNumber = serialNumber;
        ReferenceNumber = referenceNumber;
        Amount = amount;
        Currency = currency;
        PaidAt = paidAt;
        PaymentId = paymentId;
    }

    /// <summary>
    /// protobuf-net creates each list entry through this constructor while reading
    /// PrepaymentChecks, before setting the seven tagged members.
    /// </summary>
    private ReservationPrepaymentCheck()
    {
    }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    [ProtoMember(2)]
    public long SerialNumber { get; private set; }

    [ProtoMember(3)]
    public long ReferenceNumber { get; private set; }

    [ProtoMember(4)]
    public decimal Amount { get; private set; }

    [ProtoMember(5)]
    public string Currency { get; private set; }

    [ProtoMember(6)]
    public DateTime PaidAt { get; private set; }

    [ProtoMember(7)]
    public Guid PaymentId { get; private set; }
}
