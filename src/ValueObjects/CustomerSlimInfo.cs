/*
 * Holds only the customer id and name, both optional. Copying and comparison use just those two
 * fields.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A customer reduced to id and display name.
/// </summary>
[ProtoContract]
public class CustomerSlimInfo : ValueObject<CustomerSlimInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CustomerSlimInfo(Guid? customerId, string? name)
    {
        CustomerId = customerId;
        Name = name;
    }

    private CustomerSlimInfo()
    {
    }

    [ProtoMember(1)] public Guid? CustomerId { get; private set; }
    [ProtoMember(2)] public string? Name { get; private set; }

    /// <summary>
    /// A Guid? and a string need no deep copy, so the new instance takes the same values.
    /// </summary>
    public override CustomerSlimInfo CopyOf() => new(CustomerId, Name);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return CustomerId;
        yield return Name;
    }
}
