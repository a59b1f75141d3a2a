/*
 * Event with no payload, so its type alone is the message; it reports DTO version 1.0 and no
 * nested model versions.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Cache;

[ProtoContract]
public class InvalidateEndpointCacheEvent : BaseEvent
{
    public override Version GetDtoVersion()
    {
        return new Version(1, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        return Enumerable.Empty<Version>();
    }
}
