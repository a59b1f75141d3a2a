/*
 * Event carrying a numeric Type and a list of Keys as protobuf fields 1 and 2; it reports DTO
 * version 1.0 and no sub-versions.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Cache;

[ProtoContract]
public class InvalidateCacheEvent : BaseEvent
{

    public InvalidateCacheEvent(int type, List<string> keys)
    {
        Type = type;
        Keys = keys;
    }

    /// <summary>
    /// The parameterless constructor leaves Keys null, which is why Keys is nullable.
    /// </summary>
    public InvalidateCacheEvent() { }

    [ProtoMember(1)]
    public int Type { get; set; }

    [ProtoMember(2)]
    public List<string>? Keys { get; set; }

    public override Version GetDtoVersion()
    {
        return new Version(1, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        return Enumerable.Empty<Version>();
    }
}
