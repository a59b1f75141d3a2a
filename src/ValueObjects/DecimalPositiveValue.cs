/*
 * Wraps a decimal and rejects negatives at construction. Zero is accepted.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A decimal that is zero or more.
/// </summary>
[ProtoContract]
public class DecimalPositiveValue : ValueObject<DecimalPositiveValue>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public DecimalPositiveValue(decimal value)
    {
        // The check is strict, so 0M passes and -0.01M throws ArgumentOutOfRangeException.
        if (value < 0M)
        {
            throw new ArgumentOutOfRangeException(nameof(value), "The value cannot be negative");
        }

        Value = value;
    }

    private DecimalPositiveValue()
    {
    }

    [ProtoMember(1)] public decimal Value { get; private set; }

    /// <summary>
    /// The copy goes through the checked constructor again, so a negative value held here would
    /// throw at copy time.
    /// </summary>
    public override DecimalPositiveValue CopyOf() => new(Value);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Value;
    }
}
