/*
 * Stores who cancelled something and why, as four strings: actor, actor id, reason and reason
 * description. It has protobuf tags, a JSON constructor, copying and equality components.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class CancelInfo : ValueObject<CancelInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CancelInfo(string actor, string actorId, string reason, string reasonDesc)
    {
        Actor = actor;
        ActorId = actorId;
        Reason = reason;
        ReasonDesc = reasonDesc;
    }
    private CancelInfo()
    {
    }
    /// <summary>
    /// None creates a new instance on each access with all four strings null, so readers of None
    /// get null values from every property.
    /// </summary>
    public static CancelInfo None => new(null, null, null, null);
    [ProtoMember(tag: 1)]
    public string Actor { get; private set; }
    [ProtoMember(tag: 2)]
    public string ActorId { get; private set; }
    [ProtoMember(tag: 3)]
    public string Reason { get; private set; }
    [ProtoMember(tag: 4)]
    public string ReasonDesc { get; private set; }

    public override CancelInfo CopyOf() => new(Actor, ActorId, Reason, ReasonDesc);

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Actor;
        yield return ActorId;
        yield return Reason;
        yield return ReasonDesc;
    }
}
