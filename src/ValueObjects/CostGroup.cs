/*
 * A value object pairing a group id with its name, with protobuf field numbers for serialization.
 * Its state is set only in construction.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A named group that labour costs are booked on.
/// </summary>
[ProtoContract]
public class CostGroup : ValueObject<CostGroup>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CostGroup(Guid id, string name)
    {
        Id = id;
        Name = name;
    }

    /// <summary>
    /// Gives protobuf-net a parameterless constructor, so it can fill the private setters from the
    /// numbered fields.
    /// </summary>
    private CostGroup()
    {
    }

    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public string Name { get; private set; }

    public override CostGroup CopyOf() => new(Id, Name);

    /// <summary>
    /// The id and the name both count, so two groups with the same id but different names give
    /// different components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Id;
        yield return Name;
    }
}
