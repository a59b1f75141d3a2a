/*
 * Asks for the payment details of one check on a reservation, addressed by tenant, outlet,
 * reservation and check ids and carried as a protobuf-net message.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationDetails;

[ProtoContract]
public class ReservationCheckQuery
{
    public ReservationCheckQuery(Guid tenantId, Guid outletId, Guid reservationId, Guid checkId)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
    }

    /// <summary>
    /// protobuf-net creates the query through this constructor before setting its four Guid fields.
    /// </summary>
    private ReservationCheckQuery()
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
}
