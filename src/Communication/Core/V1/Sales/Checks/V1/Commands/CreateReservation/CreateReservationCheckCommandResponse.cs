/*
 * Returns the result of creating a reservation check: the new check's id, its ticket number and
 * type, the booking amount still due with its currency, and whether the invoice is approved.
 * Fields are filled by the public constructor or, on the receiving side, by protobuf-net through
 * the private constructor.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CreateReservation;

[ProtoContract]
public class CreateReservationCheckCommandResponse
{
    public CreateReservationCheckCommandResponse(
        Guid checkId,
        long ticketNumber,
        CheckTypes checkType,
        decimal bookingAmountDue,
        string currency,
        bool invoiceApproved)
    {
        CheckId = checkId;
        TicketNumber = ticketNumber;
        CheckType = checkType;
        BookingAmountDue = bookingAmountDue;
        Currency = currency;
        InvoiceApproved = invoiceApproved;
    }

    private CreateReservationCheckCommandResponse()
    {
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public long TicketNumber { get; private set; }
    [ProtoMember(3)] public CheckTypes CheckType { get; private set; }
    [ProtoMember(4)] public decimal BookingAmountDue { get; private set; }
    [ProtoMember(5)] public string Currency { get; private set; }
    [ProtoMember(6)] public bool InvoiceApproved { get; private set; }
}
