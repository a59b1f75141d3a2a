/*
 * Asks to move a reservation's check between tables. It carries the previous and new table ids as
 * nullable Guids, alongside tenant, outlet, reservation, check and idempotency key. protobuf-net
 * does not write a null table id, and it reads back as null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ReassignReservation;

[ProtoContract]
public sealed class ReassignReservationCheckCommand
{
    public ReassignReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid? previousTableId,
        Guid? tableId,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        PreviousTableId = previousTableId;
        TableId = tableId;
        IdempotencyKey = idempotencyKey;
    }

    private ReassignReservationCheckCommand()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public Guid? PreviousTableId { get; private set; }
    [ProtoMember(6)] public Guid? TableId { get; private set; }
    /// <summary>
    /// The null! initializer only satisfies nullable analysis; the private constructor leaves the
    /// key null until the serializer sets it.
    /// </summary>
    [ProtoMember(7)] public string IdempotencyKey { get; private set; } = null!;
}
