/*
 * Requests one check per table for a reservation, tied to a master check, with a table id and
 * guest count per entry as given by ReservationTableCheckRequest. Tables is kept non-null: a null
 * argument becomes an empty list. The private constructor used by protobuf-net also creates the
 * list, so an empty list on the wire does not read back as null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.OpenReservationTableChecks;

[ProtoContract]
public sealed class OpenReservationTableChecksCommand
{
    public OpenReservationTableChecksCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid masterCheckId,
        List<ReservationTableCheckRequest> tables,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        MasterCheckId = masterCheckId;
        Tables = tables ?? new List<ReservationTableCheckRequest>();
        IdempotencyKey = idempotencyKey;
    }

    private OpenReservationTableChecksCommand()
    {
        Tables = new List<ReservationTableCheckRequest>();
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid MasterCheckId { get; private set; }
    [ProtoMember(5)] public List<ReservationTableCheckRequest> Tables { get; private set; } = null!;
    [ProtoMember(6)] public string IdempotencyKey { get; private set; } = null!;
}
