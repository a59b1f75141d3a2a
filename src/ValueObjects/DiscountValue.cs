/*
 * A discount amount tagged with how it applies. Typed constructors set the tag from the wrapper
 * they receive, a nullable constructor accepts any pair, and NotUsed leaves both unset.
 */
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A discount as a percentage or as a currency amount; NotUsed has neither type nor value.
/// </summary>
[ProtoContract]
public class DiscountValue : ValueObject<DiscountValue>
{
    /// <summary>
    /// The tag comes from the wrapper type: a PercentValue gives Percentage, and a
    /// DecimalPositiveValue gives Currency. For example, an amount wrapping 5 stores Currency and
    /// 5.
    /// </summary>
    public DiscountValue(PercentValue percent)
    {
        Type = DiscountTypes.Percentage;
        Value = percent.Value;
    }

    public DiscountValue(DecimalPositiveValue amount)
    {
        Type = DiscountTypes.Currency;
        Value = amount.Value;
    }

    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public DiscountValue(DiscountTypes? type, decimal? value)
    {
        Type = type;
        Value = value;
    }

    private DiscountValue()
    {
    }

    /// <summary>
    /// Built with the private constructor, so Type and Value are both null. Each access returns a
    /// new instance.
    /// </summary>
    public static DiscountValue NotUsed => new();

    [ProtoMember(1)] public DiscountTypes? Type { get; private set; }
    [ProtoMember(2)] public decimal? Value { get; private set; }

    /// <summary>
    /// Goes through the nullable constructor, so an instance from NotUsed copies to one with both
    /// members still null.
    /// </summary>
    public override DiscountValue CopyOf() => new(Type, Value);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Type;
        yield return Value;
    }
}
