/*
 * Holds a fraction between 0 and 1, built either from a whole percent or directly from the
 * fraction, and rejects anything outside that range.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class PercentValue : ValueObject<PercentValue>
{
    public PercentValue(int percent)
    {
        if (percent is < 0 or > 100)
        {
            throw new ArgumentOutOfRangeException(nameof(percent), "The value needs to be in range 0-100");
        }

        // Example: 25 becomes 0.25 and 100 becomes 1; -1 and 101 are rejected above.
        this.Value = (decimal)percent / 100;
    }

    /// <summary>
    /// JSON and CopyOf both use this constructor, so stored data carries the fraction, not the
    /// percent.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PercentValue(decimal decimalValue)
    {
        if (decimalValue is < 0M or > 1M)
        {
            throw new ArgumentOutOfRangeException(nameof(decimalValue), "The value needs to be in range 0-1");
        }

        this.Value = decimalValue;
    }

    private PercentValue()
    {
    }

    [ProtoMember(1)]
    public decimal Value { get; private set; }

    public override PercentValue CopyOf()
    {
        return new PercentValue(this.Value);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return this.Value;
    }
}
