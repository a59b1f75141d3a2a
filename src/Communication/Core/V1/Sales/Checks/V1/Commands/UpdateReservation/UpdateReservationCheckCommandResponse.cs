/*
 * Replies to a check update with the check id, the booking amount still due and its currency, and
 * whether the invoice is approved. protobuf-net serializes it using the tags below.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.UpdateReservation;

[ProtoContract]
public class UpdateReservationCheckCommandResponse
{
    public UpdateReservationCheckCommandResponse(
        Guid checkId,
        decimal bookingAmountDue,
        string currency,
        bool invoiceApproved)
    {
        CheckId = checkId;
        BookingAmountDue = bookingAmountDue;
        Currency = currency;
        InvoiceApproved = invoiceApproved;
    }

    private UpdateReservationCheckCommandResponse()
    {
    }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    /// <summary>
    /// A bare decimal. Currency travels in its own field, so the number carries no currency.
    /// </summary>
    [ProtoMember(2)]
    public decimal BookingAmountDue { get; private set; }

    [ProtoMember(3)]
    public string Currency { get; private set; }

    [ProtoMember(4)]
    public bool InvoiceApproved { get; private set; }
}
