/*
 * Groups an optional address, delivery time and instructions for a sale. Each may be null.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// Where and when a sale is delivered.
/// </summary>
[ProtoContract]
public class DeliveryInfo : ValueObject<DeliveryInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public DeliveryInfo(Address? address, DateTime? deliveryTime, string? instructions)
    {
        Address = address;
        DeliveryTime = deliveryTime;
        Instructions = instructions;
    }

    private DeliveryInfo()
    {
    }

    [ProtoMember(1)] public Address? Address { get; private set; }
    [ProtoMember(2)] public DateTime? DeliveryTime { get; private set; }
    [ProtoMember(3)] public string? Instructions { get; private set; }

    /// <summary>
    /// Only Address is a value object and is copied through its own CopyOf. The nullable time and
    /// the string are passed on as they are.
    /// </summary>
    public override DeliveryInfo CopyOf() => new(Address?.CopyOf(), DeliveryTime, Instructions);

    /// <summary>
    /// Null members are yielded too, so a delivery without an address differs from one with an
    /// address in the component list.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Address;
        yield return DeliveryTime;
        yield return Instructions;
    }
}
