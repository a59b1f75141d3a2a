/*
 * Records one line discount: the optional id and name of its source, the discount type and the
 * decimal value read according to that type.
 */
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// The discount applied to one line of a check.
/// </summary>
[ProtoContract]
public class Discount : ValueObject<Discount>
{
    /// <summary>
    /// Stores the four values with no checks, so a negative value or a null name is kept as given.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Discount(Guid? discountId, string? name, DiscountTypes type, decimal value)
    {
        DiscountId = discountId;
        Name = name;
        Type = type;
        Value = value;
    }

    private Discount()
    {
    }

    [ProtoMember(1)] public Guid? DiscountId { get; private set; }
    [ProtoMember(2)] public string? Name { get; private set; }
    [ProtoMember(3)] public DiscountTypes Type { get; private set; }
    [ProtoMember(4)] public decimal Value { get; private set; }

    /// <summary>
    /// Every member is a value type or a string, so copying the values is enough to give an
    /// independent instance.
    /// </summary>
    public override Discount CopyOf() => new(DiscountId, Name, Type, Value);

    /// <summary>
    /// All four values count, so the same discount id with a different value gives different
    /// components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return DiscountId;
        yield return Name;
        yield return Type;
        yield return Value;
    }
}
