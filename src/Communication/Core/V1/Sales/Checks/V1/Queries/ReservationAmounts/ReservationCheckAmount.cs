/*
 * One row of a batch amount lookup, pairing a reservation and its check with the booking amount
 * due and that amount's currency.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationAmounts;

[ProtoContract]
public sealed class ReservationCheckAmount
{
    public ReservationCheckAmount(Guid reservationId, Guid checkId, string currency, decimal bookingAmountDue)
    {
        ReservationId = reservationId;
        CheckId = checkId;
        Currency = currency;
        BookingAmountDue = bookingAmountDue;
    }

    /// <summary>
    /// protobuf-net instantiates each row through this constructor while reading the Amounts list
    /// of the batch response.
    /// </summary>
    private ReservationCheckAmount()
    {
    }

    [ProtoMember(1)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public string Currency { get; private set; }

    [ProtoMember(4)]
    public decimal BookingAmountDue { get; private set; }
}
