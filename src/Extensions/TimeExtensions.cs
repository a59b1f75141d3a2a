namespace Weltetor.Wildcat.Shared.Extensions;

public static class TimeExtensions
{
    public static readonly DateTime InfinityStart = new(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static readonly DateTime InfinityEnd = new(2200, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static TimeSpan? ExtractTime(this DateTime? dateTime)
    {
        return dateTime?.ExtractTime();
    }

    public static TimeSpan ExtractTime(this DateTime dateTime)
    {
        // Milliseconds are dropped. Only hour, minute and second are kept.
        return new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
    }

    public static DateTime? AddDateAndTime(DateTime? date, DateTime? time)
    {
        if (time == null) return date;
        if (date == null) return time;

        return AddDateAndTime(date.Value, time.Value.ExtractTime());
    }

    public static DateTime? AddDateAndTime(DateTime? date, TimeSpan? time)
    {
        if (time == null) return date;
        // With no date, the time is placed on DateTime.MinValue.
        if (date == null) return DateTime.MinValue + time;

        return AddDateAndTime(date.Value, time.Value);
    }

    public static TimeSpan? AddTimes(DateTime? date, TimeSpan? time)
    {
        if (time == null) return date.ExtractTime();
        if (date == null) return time;

        var x = date.Value.ExtractTime() + time.Value;
        // Wraps past midnight. For example, 22:00 + 03:00 gives 01:00, because the day component
        // is discarded.
        return new TimeSpan(x.Hours, x.Minutes, x.Seconds);
    }

    /// <summary>
    /// The result has DateTimeKind.Unspecified, and sub-second precision is lost.
    /// </summary>
    public static DateTime AddDateAndTime(DateTime date, TimeSpan time)
    {
        return new DateTime(date.Year, date.Month, date.Day,
            time.Hours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Whole days only, truncated toward zero. A missing bound falls back to the 1900 or 2200
    /// sentinel, so an open range yields a very large span.
    /// </summary>
    public static TimeSpan CalculateDateDifference(DateTime? from, DateTime? to)
    {
        from ??= InfinityStart;
        to ??= InfinityEnd;
        var diff = to - from;

        return new TimeSpan(diff.Value.Days, 0, 0, 0);
    }

    /// <summary>
    ///     adds a time span to a nullable TimeSpan value.
    ///     If the original time is null, it returns the addition.
    ///     If the addition is null, it returns the original time.
    ///     If both are not null, it returns the sum of both.
    /// </summary>
    public static TimeSpan? AddTime(this TimeSpan? time, TimeSpan? addition)
    {
        if (time == null) return addition;

        if (addition == null) return time;

        return time.Value + addition.Value;
    }
}
