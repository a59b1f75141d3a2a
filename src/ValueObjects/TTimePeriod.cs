using Weltetor.Wildcat.Shared.Extensions;
using Newtonsoft.Json;
using ProtoBuf;
using TimeZoneConverter;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
///     Represents the time period for a date
/// </summary>
[ProtoContract]
public class TTimePeriod : ValueObject<TTimePeriod>
{
    /// <summary>
    ///     Creates a new tTimePeriod object
    /// </summary>
    /// <param name="from">The start time of the period</param>
    /// <param name="duration">The duration of the period</param>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TTimePeriod(TimeOnly from, TimeSpan duration)
    {
        // Nothing in the constructor caps the duration.
        if (duration.TotalMinutes < 1) throw new ArgumentException("Duration should be at least 1 minute");
        From = from;
        Duration = duration;
    }
    private TTimePeriod()
    {
    }

    /// <summary>
    ///     Gets a time period object defining a full day
    /// </summary>
    public static TTimePeriod AllDay => new(TimeOnly.MinValue, new TimeSpan(23, 59, 59));

    /// <summary>
    ///     Gets the time for the start time of the period
    /// </summary>
    [ProtoMember(1)]
    public TimeOnly From { get; private set; }

    /// <summary>
    ///     Gets the duration of the time period
    /// </summary>
    [ProtoMember(2)]
    public TimeSpan Duration { get; private set; }

    /// <summary>
    /// Wraps past midnight. From 22:00 for 4h covers 22:00 to 02:00, because TimeOnly.Add wraps and
    /// IsBetween handles a wrapped range. A window of a day or longer contains every time.
    /// </summary>
    public bool Contains(DateTime dateTime, string timeZoneId)
    {
        var time = TimeOnly.FromDateTime(dateTime.ConvertFromUtc(timeZoneId));
        return Duration >= TimeSpan.FromDays(1) || time.IsBetween(From, From.Add(Duration));
    }

    /// <summary>
    /// True when the window is longer than a day, or when 23:59:59.9999999 falls inside the window.
    /// </summary>
    public bool ContainsMidnight()
    {
        return Duration > TimeOnly.MaxValue.ToTimeSpan() ||
               TimeOnly.MaxValue.IsBetween(From, From.Add(Duration));
    }

    /// <summary>
    /// Shifts the start by the zone's UTC offset at the current moment, not the offset on any
    /// particular date. From 10:00 at +02:00 gives 08:00.
    /// </summary>
    public TTimePeriod GetUtcTimePeriod(string timeZoneId)
    {
        var timeZone = TZConvert.GetTimeZoneInfo(timeZoneId);

        var timezoneOffsetToUtc = timeZone.GetUtcOffset(DateTime.UtcNow);

        return new TTimePeriod(From.Add(-timezoneOffsetToUtc), Duration);
    }

    public override TTimePeriod CopyOf() => new(From, Duration);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return From;
        yield return Duration;
    }
}
