/*
 * Represents a time range whose From must not come after To, with an Infinity range bounded by
 * fixed UTC dates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Period : ValueObject<Period>
{
    /// <summary>
    /// Fixed UTC bounds that Infinity uses for a range with no practical start or end.
    /// </summary>
    protected static readonly DateTime InfinityStart = new(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    protected static readonly DateTime InfinityEnd = new(2200, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Period(DateTime from, DateTime to)
    {
        // DateTime.Compare looks only at ticks and ignores Kind, so UTC and local values are
        // compared as raw clock readings. Equal From and To are accepted as a zero-length period.
        if (DateTime.Compare(from, to) > 0)
        {
            throw new ArgumentException("Invalid period, from cannot be less than to");
        }

        this.From = from;
        this.To = to;
    }
    
    private Period()
    {
    }

    public static Period Infinity => new(Period.InfinityStart, Period.InfinityEnd);

    [ProtoMember(1)]
    public DateTime From { get; private set; }

    [ProtoMember(2)]
    public DateTime To { get; private set; }

    public override Period CopyOf()
    {
        return new Period(this.From, this.To);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return this.From;
        yield return this.To;
    }
}
