/*
 * Asks for the booking amounts of many reservations in one tenant and outlet, sent as a
 * protobuf-net message.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationAmounts;

/// <summary>
/// Batch lookup of the booking amount for many reservations in one call.
/// </summary>
[ProtoContract]
public sealed class ReservationCheckAmountsQuery
{
    /// <summary>
    /// Nothing in this class compares the list against this value; the constructor stores 250 ids
    /// as readily as 20.
    /// </summary>
    public const int MaximumBatchSize = 200;

    public ReservationCheckAmountsQuery(Guid tenantId, Guid outletId, List<Guid> reservationIds)
    {
        TenantId = tenantId;
        OutletId = outletId;
        // A null list becomes an empty one. A non-null list is kept as the same instance, so later
        // changes by the caller show up here.
        ReservationIds = reservationIds ?? [];
    }

    private ReservationCheckAmountsQuery()
    {
        ReservationIds = [];
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public List<Guid> ReservationIds { get; private set; }
}
