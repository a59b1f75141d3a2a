/*
 * Reports the outcome of a gift card payment on a reservation check. It gives the operation,
 * payment and transaction ids, the amount paid and visit credit applied, the currency, and the
 * booking amount still due afterwards. It is built once through the public constructor and rebuilt
 * by protobuf-net through the private one.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.PayReservationGiftCard;

[ProtoContract]
public class PayReservationGiftCardCommandResponse
{
    public PayReservationGiftCardCommandResponse(
        Guid operationId,
        Guid paymentId,
        Guid transactionId,
        decimal paymentAmount,
        decimal visitCredit,
        string currency,
        decimal bookingAmountDue)
    {
        OperationId = operationId;
        PaymentId = paymentId;
        TransactionId = transactionId;
        PaymentAmount = paymentAmount;
        VisitCredit = visitCredit;
        Currency = currency;
        BookingAmountDue = bookingAmountDue;
    }

    private PayReservationGiftCardCommandResponse()
    {
    }

    /// <summary>
    /// Tags 1 to 7 identify the fields on the wire, so renumbering them breaks reading of data
    /// written with the old numbers.
    /// </summary>
    [ProtoMember(1)] public Guid OperationId { get; private set; }
    [ProtoMember(2)] public Guid PaymentId { get; private set; }
    [ProtoMember(3)] public Guid TransactionId { get; private set; }
    [ProtoMember(4)] public decimal PaymentAmount { get; private set; }
    [ProtoMember(5)] public decimal VisitCredit { get; private set; }
    [ProtoMember(6)] public string Currency { get; private set; }
    [ProtoMember(7)] public decimal BookingAmountDue { get; private set; }
}
