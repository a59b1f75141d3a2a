/*
 * Returns the payment picture for one reservation check: its type, ticket number and closed state,
 * the currency with booking, settlement and fee amounts, the payments, an optional settlement,
 * invoice approval, prepayment checks, the current table, and an optional gift card payment and
 * gift product return. The last four constructor parameters are optional. Both lists are replaced
 * by empty ones when null, so readers can iterate them without a null check.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationDetails;

[ProtoContract]
public class ReservationCheckQueryResponse
{
    public ReservationCheckQueryResponse(
        Guid checkId,
        long ticketNumber,
        Enums.CheckTypes checkType,
        bool isClosed,
        string currency,
        decimal bookingAmountDue,
        decimal availableForSettlementAmount,
        decimal reservationFeePaidAmount,
        List<ReservationCheckPayment> payments,
        ReservationCheckSettlement? settlement,
        bool invoiceApproved,
        List<ReservationPrepaymentCheck>? prepaymentChecks = null,
        Guid? currentTableId = null,
        ReservationGiftCardPayment? giftCardPayment = null,
        ReservationGiftProductReturn? giftProductReturn = null)
    {
        GiftProductReturn = giftProductReturn;
        GiftCardPayment = giftCardPayment;
        CurrentTableId = currentTableId;
        CheckId = checkId;
        TicketNumber = ticketNumber;
        CheckType = checkType;
        IsClosed = isClosed;
        Currency = currency;
        BookingAmountDue = bookingAmountDue;
        AvailableForSettlementAmount = availableForSettlementAmount;
        ReservationFeePaidAmount = reservationFeePaidAmount;
        Payments = payments ?? [];
        Settlement = settlement;
        InvoiceApproved = invoiceApproved;
        PrepaymentChecks = prepaymentChecks ?? [];
    }

    private ReservationCheckQueryResponse()
    {
        // protobuf-net writes nothing for a list with no entries. Starting both lists empty means
        // such a message deserializes with empty lists rather than null.
        Payments = [];
        PrepaymentChecks = [];
    }

    /// <summary>
    /// Declared first but tagged 13. protobuf-net matches fields by tag number, not by property
    /// order, so moving this property changes nothing. Renumbering it would stop existing messages
    /// from being read correctly.
    /// </summary>
    [ProtoMember(13)]
    public Guid? CurrentTableId { get; private set; }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    [ProtoMember(2)]
    public long TicketNumber { get; private set; }

    [ProtoMember(3)]
    public Enums.CheckTypes CheckType { get; private set; }

    [ProtoMember(4)]
    public bool IsClosed { get; private set; }

    [ProtoMember(5)]
    public string Currency { get; private set; }

    [ProtoMember(6)]
    public decimal BookingAmountDue { get; private set; }

    [ProtoMember(7)]
    public decimal AvailableForSettlementAmount { get; private set; }

    [ProtoMember(8)]
    public decimal ReservationFeePaidAmount { get; private set; }

    [ProtoMember(9)]
    public List<ReservationCheckPayment> Payments { get; private set; }

    [ProtoMember(10)]
    public ReservationCheckSettlement? Settlement { get; private set; }

    [ProtoMember(11)]
    public bool InvoiceApproved { get; private set; }

    [ProtoMember(12)]
    public List<ReservationPrepaymentCheck> PrepaymentChecks { get; private set; }

    [ProtoMember(14)]
    public ReservationGiftCardPayment? GiftCardPayment { get; private set; }

    [ProtoMember(15)]
    public ReservationGiftProductReturn? GiftProductReturn { get; private set; }
}
