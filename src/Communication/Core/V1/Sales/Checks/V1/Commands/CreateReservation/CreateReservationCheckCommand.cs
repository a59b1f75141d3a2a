/*
 * Describes a request to create a check for a reservation. It carries tenant, outlet and
 * reservation ids, timing, party size, currency, lines, deposit and fee amounts, guest, company, a
 * note, an idempotency key and optional extra details. Values are set once by the public
 * constructor and read back by protobuf-net through the private constructor and private setters.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CreateReservation;

[ProtoContract]
public class CreateReservationCheckCommand
{
    /// <summary>
    /// Details is optional and defaults to null, so callers that do not supply it still compile.
    /// Lines falls back to an empty list when null is passed.
    /// </summary>
    public CreateReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        string referenceCode,
        DateTime arrivalAt,
        DateTime endsAt,
        int guestCount,
        string currency,
        List<ReservationCheckLine> lines,
        decimal depositAmount,
        decimal reservationFee,
        ReservationCheckGuest guest,
        ReservationCheckCompany company,
        string note,
        string idempotencyKey,
        ReservationCheckDetails? details = null)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        ReferenceCode = referenceCode;
        ArrivalAt = arrivalAt;
        EndsAt = endsAt;
        GuestCount = guestCount;
        Currency = currency;
        Lines = lines ?? new List<ReservationCheckLine>();
        DepositAmount = depositAmount;
        ReservationFee = reservationFee;
        Guest = guest;
        Company = company;
        Note = note;
        IdempotencyKey = idempotencyKey;
        Details = details;
    }

    private CreateReservationCheckCommand()
    {
        // protobuf-net writes nothing for an empty list, so without this a check with no lines
        // would come back with Lines null instead of empty.
        Lines = new List<ReservationCheckLine>();
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public string ReferenceCode { get; private set; }
    [ProtoMember(5)] public DateTime ArrivalAt { get; private set; }
    [ProtoMember(6)] public DateTime EndsAt { get; private set; }
    [ProtoMember(7)] public int GuestCount { get; private set; }
    [ProtoMember(8)] public string Currency { get; private set; }
    [ProtoMember(9)] public List<ReservationCheckLine> Lines { get; private set; }
    [ProtoMember(10)] public decimal DepositAmount { get; private set; }
    [ProtoMember(11)] public decimal ReservationFee { get; private set; }
    [ProtoMember(12)] public ReservationCheckGuest Guest { get; private set; }
    [ProtoMember(13)] public ReservationCheckCompany Company { get; private set; }
    [ProtoMember(14)] public string? Note { get; private set; }
    [ProtoMember(15)] public string IdempotencyKey { get; private set; }
    [ProtoMember(16)] public ReservationCheckDetails? Details { get; private set; }
}
