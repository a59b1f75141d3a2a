/*
 * Asks for the checks of one reservation within a tenant and outlet, carried as a protobuf-net
 * message with three Guid fields.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;

[ProtoContract]
public sealed class GetReservationChecksQuery
{
    public GetReservationChecksQuery(Guid tenantId, Guid outletId, Guid reservationId)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
    }

    private GetReservationChecksQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }
}
