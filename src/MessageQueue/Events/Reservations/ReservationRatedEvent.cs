/*
 * Records that a reservation was rated. It carries the star count and a flag for whether a comment
 * exists, but not the comment text. It also carries the rating time and the business date, scoped
 * to a tenant, an outlet and an optional customer. It reports DTO version 1.0 with no
 * sub-versions.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Reservations;

[ProtoContract]
public class ReservationRatedEvent : BaseEvent
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public ReservationRatedEvent(
        Guid reservationId,
        Guid tenantId,
        Guid outletId,
        Guid? customerId,
        int stars,
        bool hasComment,
        DateTime ratedAt,
        DateTime businessDate)
    {
        ReservationId = reservationId;
        TenantId = tenantId;
        OutletId = outletId;
        CustomerId = customerId;
        Stars = stars;
        HasComment = hasComment;
        RatedAt = ratedAt;
        BusinessDate = businessDate;
    }

    public ReservationRatedEvent() { }

    [ProtoMember(1)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public Guid? CustomerId { get; private set; }

    /// <summary>
    /// A plain int, and no range is enforced in this type.
    /// </summary>
    [ProtoMember(5)]
    public int Stars { get; private set; }

    [ProtoMember(6)]
    public bool HasComment { get; private set; }

    [ProtoMember(7)]
    public DateTime RatedAt { get; private set; }

    /// <summary>
    /// Kept apart from RatedAt so a rating can be grouped by business date rather than by the
    /// moment it was given.
    /// </summary>
    [ProtoMember(8)]
    public DateTime BusinessDate { get; private set; }

    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
