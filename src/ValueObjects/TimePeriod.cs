using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// Start time plus duration, both given as WorkTime.
/// </summary>
[ProtoContract]
public class TimePeriod : ValueObject<TimePeriod>
{
    /// <summary>
    ///     Constructs a new time period object.
    /// </summary>
    /// <param name="from">The beginning of the period</param>
    /// <param name="duration">Time duration of the period</param>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TimePeriod(WorkTime from, WorkTime duration)
    {
        // The duration must be at least one minute, so a zero-length period cannot be built.
        if (duration.ToTimeSpan.TotalMinutes < 1) throw new ArgumentException("Invalid duration");

        From = from;
        Duration = duration;
    }

    private TimePeriod()
    {
    }

    /// <summary>
    /// Starts at WorkTime.Min and uses WorkTime.Max as the duration.
    /// </summary>
    public static TimePeriod AllDay => new(WorkTime.Min, WorkTime.Max);

    /// <summary>
    ///     Gets the time for the start time of the period
    /// </summary>
    [ProtoMember(1)]
    public WorkTime From { get; private set; }

    /// <summary>
    ///     Gets the time for the duration of the period
    /// </summary>
    [ProtoMember(2)]
    public WorkTime Duration { get; private set; }


    /// <summary>
    /// Goes back through the constructor, so the duration check runs again.
    /// </summary>
    public override TimePeriod CopyOf() => new(From, Duration);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return From;
        yield return Duration;
    }
}
