/*
 * Describes one resource held by a reservation, with its kind, an optional table id and its own
 * time span. Reservation.Resources holds a list of these, so one reservation can span several
 * resources with different times.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Reservations;

[ProtoContract]
public class ReservationResource
{
    public ReservationResource(
        Guid resourceId, 
        ReservationResourceKinds kind,
        Guid? coreTableId,
        DateTime startsAt, 
        DateTime endsAt)
    {
        ResourceId = resourceId;
        Kind = kind;
        CoreTableId = coreTableId;
        StartsAt = startsAt;
        EndsAt = endsAt;
    }

    public ReservationResource() { }

    [ProtoMember(1)]
    public Guid ResourceId { get; set; }

    [ProtoMember(2)]
    public ReservationResourceKinds Kind { get; set; }

    [ProtoMember(3)]
    public Guid? CoreTableId { get; set; }

    /// <summary>
    /// Nothing here checks that StartsAt comes before EndsAt.
    /// </summary>
    [ProtoMember(4)]
    public DateTime StartsAt { get; set; }

    [ProtoMember(5)]
    public DateTime EndsAt { get; set; }
}
