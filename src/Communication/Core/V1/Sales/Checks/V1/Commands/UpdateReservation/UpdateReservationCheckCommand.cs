/*
 * Requests a change to a reservation's check: arrival and end times, guest count, the guest, an
 * optional company, a note and an idempotency key, addressed by tenant, outlet, reservation and
 * check. The nested guest and company objects are protobuf contracts themselves and travel inside
 * this message under tags 8 and 9.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.UpdateReservation;

[ProtoContract]
public class UpdateReservationCheckCommand
{
    /// <summary>
    /// deferPaymentToArrival defaults to false, so callers that leave it out send false. company
    /// may be null.
    /// </summary>
    public UpdateReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        DateTime arrivalAt,
        DateTime endsAt,
        int guestCount,
        ReservationCheckGuest guest,
        ReservationCheckCompany? company,
        string note,
        string idempotencyKey,
        bool deferPaymentToArrival = false)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        ArrivalAt = arrivalAt;
        EndsAt = endsAt;
        GuestCount = guestCount;
        Guest = guest;
        Company = company;
        Note = note;
        IdempotencyKey = idempotencyKey;
        DeferPaymentToArrival = deferPaymentToArrival;
    }

    private UpdateReservationCheckCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(4)]
    public Guid CheckId { get; private set; }

    [ProtoMember(5)]
    public DateTime ArrivalAt { get; private set; }

    [ProtoMember(6)]
    public DateTime EndsAt { get; private set; }

    [ProtoMember(7)]
    public int GuestCount { get; private set; }

    [ProtoMember(8)]
    public ReservationCheckGuest Guest { get; private set; }

    /// <summary>
    /// When Company is null, protobuf-net writes nothing for tag 9 and the receiver gets null back.
    /// </summary>
    [ProtoMember(9)]
    public ReservationCheckCompany? Company { get; private set; }

    [ProtoMember(10)]
    public string Note { get; private set; }

    [ProtoMember(11)]
    public string IdempotencyKey { get; private set; }

    [ProtoMember(12)]
    public bool DeferPaymentToArrival { get; private set; }
}
