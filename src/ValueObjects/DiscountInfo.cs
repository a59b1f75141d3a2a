/*
 * Records which discount was applied to a sale by id, name and code, and its nested DiscountValue.
 * Each part is optional.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// Which discount was applied to a sale, and its value.
/// </summary>
[ProtoContract]
public class DiscountInfo : ValueObject<DiscountInfo>
{
    /// <summary>
    /// Nothing is checked or normalised, so a code is stored with the casing and spaces it was
    /// given.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public DiscountInfo(Guid? discountId, string? name, string? code, DiscountValue? value)
    {
        DiscountId = discountId;
        Name = name;
        Code = code;
        Value = value;
    }

    private DiscountInfo()
    {
    }

    [ProtoMember(1)] public Guid? DiscountId { get; private set; }
    [ProtoMember(2)] public string? Name { get; private set; }
    [ProtoMember(3)] public string? Code { get; private set; }
    [ProtoMember(4)] public DiscountValue? Value { get; private set; }

    /// <summary>
    /// The nested value is copied through DiscountValue.CopyOf. Null stays null.
    /// </summary>
    public override DiscountInfo CopyOf() => new(DiscountId, Name, Code, Value?.CopyOf());

    /// <summary>
    /// The nested value is yielded as a whole, so its own type and amount decide whether two infos
    /// match there.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return DiscountId;
        yield return Name;
        yield return Code;
        yield return Value;
    }
}
