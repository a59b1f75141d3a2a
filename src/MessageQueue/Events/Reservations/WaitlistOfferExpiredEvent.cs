/*
 * Names a waitlist entry whose offer has expired and the outlet it belongs to, and carries nothing
 * else. It reports DTO version 1.0 with no sub-versions and binds JSON through its two-argument
 * constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Reservations;

[ProtoContract]
public class WaitlistOfferExpiredEvent : BaseEvent
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public WaitlistOfferExpiredEvent(Guid waitlistEntryId, Guid outletId)
    {
        WaitlistEntryId = waitlistEntryId;
        OutletId = outletId;
    }

    public WaitlistOfferExpiredEvent() { }

    [ProtoMember(1)]
    public Guid WaitlistEntryId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
