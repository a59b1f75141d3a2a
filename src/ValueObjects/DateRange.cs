/*
 * Stores a start and an end time exactly as given, with no ordering check. Copying and comparison
 * use both values.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// An interval of time from Start to End.
/// </summary>
[ProtoContract]
public class DateRange : ValueObject<DateRange>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public DateRange(DateTime start, DateTime end)
    {
        Start = start;
        End = end;
    }

    private DateRange()
    {
    }

    [ProtoMember(1)] public DateTime Start { get; private set; }
    [ProtoMember(2)] public DateTime End { get; private set; }

    /// <summary>
    /// DateTime is a value type, so the copy keeps the same instants, including each value's Kind.
    /// </summary>
    public override DateRange CopyOf() => new(Start, End);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Start;
        yield return End;
    }
}
