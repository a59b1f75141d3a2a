/*
 * Asks to remove a set of reservation table checks by id, with a removal reason from
 * ReservationTableCheckRemovalReasons and an idempotency key. CheckIds is never null: a null
 * argument becomes an empty list. The private constructor also creates one for protobuf-net, so an
 * empty request reads back as an empty list rather than null.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RemoveEmptyReservationTableChecks;

[ProtoContract]
public sealed class RemoveEmptyReservationTableChecksCommand
{
    public RemoveEmptyReservationTableChecksCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        List<Guid> checkIds,
        ReservationTableCheckRemovalReasons reason,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckIds = checkIds ?? new List<Guid>();
        Reason = reason;
        IdempotencyKey = idempotencyKey;
    }

    private RemoveEmptyReservationTableChecksCommand()
    {
        CheckIds = new List<Guid>();
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public List<Guid> CheckIds { get; private set; } = null!;
    [ProtoMember(5)] public ReservationTableCheckRemovalReasons Reason { get; private set; }
    [ProtoMember(6)] public string IdempotencyKey { get; private set; } = null!;
}
