/*
 * Records an offer made to a waitlist entry for a given reservation, along with when the offer
 * expires. It shares its entry and outlet ids with WaitlistOfferExpiredEvent. It reports DTO
 * version 1.0 with no sub-versions.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Reservations;

[ProtoContract]
public class WaitlistOfferMadeEvent : BaseEvent
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public WaitlistOfferMadeEvent(
        Guid waitlistEntryId,
        Guid outletId,
        Guid reservationId,
        DateTime offerExpiresAt)
    {
        WaitlistEntryId = waitlistEntryId;
        OutletId = outletId;
        ReservationId = reservationId;
        OfferExpiresAt = offerExpiresAt;
    }

    public WaitlistOfferMadeEvent() { }

    [ProtoMember(1)]
    public Guid WaitlistEntryId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    /// <summary>
    /// Non-nullable, so every offer carries an expiry time; a missing field deserialises as
    /// DateTime's default.
    /// </summary>
    [ProtoMember(4)]
    public DateTime OfferExpiresAt { get; private set; }

    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
