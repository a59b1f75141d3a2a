using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class DateTimeExtensions
{
    /// <summary>
    /// True when the date's weekday flag is set in the mask; e.g. a Monday is matched by
    /// Monday|Friday.
    /// </summary>
    public static bool HasDayOfWeekType(this DateTime time, DayOfWeekTypes dayOfWeek)
    {
        return time.DayOfWeek switch
               {
                   DayOfWeek.Friday    => (dayOfWeek | DayOfWeekTypes.Friday) == dayOfWeek,
                   DayOfWeek.Monday    => (dayOfWeek | DayOfWeekTypes.Monday) == dayOfWeek,
                   DayOfWeek.Saturday  => (dayOfWeek | DayOfWeekTypes.Saturday) == dayOfWeek,
                   DayOfWeek.Sunday    => (dayOfWeek | DayOfWeekTypes.Sunday) == dayOfWeek,
                   DayOfWeek.Thursday  => (dayOfWeek | DayOfWeekTypes.Thursday) == dayOfWeek,
                   DayOfWeek.Tuesday   => (dayOfWeek | DayOfWeekTypes.Tuesday) == dayOfWeek,
                   DayOfWeek.Wednesday => (dayOfWeek | DayOfWeekTypes.Wednesday) == dayOfWeek,
                   _                   => false
               };
    }

    /// <summary>
    /// Accepts Windows or IANA zone ids through TZConvert.
    /// </summary>
    public static DateTime ConvertFromUtc(this DateTime dateTime, string timeZoneId)
    {
        var tiz = TimeZoneConverter.TZConvert.GetTimeZoneInfo(timeZoneId);
        return TimeZoneInfo.ConvertTimeFromUtc(dateTime, tiz);
    }

    public static DateTime ConvertToUtc(this DateTime dateTime, string timeZoneId)
    {
        var tiz = TimeZoneConverter.TZConvert.GetTimeZoneInfo(timeZoneId);
        return TimeZoneInfo.ConvertTimeToUtc(dateTime, tiz);
    }

    public static TimeSpan GetOffset(this DateTime dateTime, string timeZoneId)
    {
        var tiz = TimeZoneConverter.TZConvert.GetTimeZoneInfo(timeZoneId);
        return tiz.GetUtcOffset(dateTime);
    }

    /// <summary>
    /// Largest of the value and any non-null extras; null extras are skipped.
    /// </summary>
    public static DateTime Max(this DateTime dateTime, params DateTime?[] dateTimes)
    {
        foreach (var thisDateTime in dateTimes)
        {
            if (thisDateTime.HasValue && thisDateTime.Value > dateTime)
                dateTime = thisDateTime.Value;
        }

        return dateTime;
    }

    /// <summary>
    ///     Returns <see cref="DateTime.UtcNow"/> if the value is Max or Min value
    /// </summary>
    public static DateTime MaxCoalesceUtcNow(this DateTime? dateTime, params DateTime?[] dateTimes)
    {
        DateTime? ret = dateTime;

        foreach (var thisDateTime in dateTimes)
        {
            if (thisDateTime.HasValue && thisDateTime.Value > ret)
                ret = thisDateTime.Value;
        }

        // A null start compares false against every value, so extras never replace it and the
        // result is UtcNow. A MinValue or MaxValue sentinel also falls back to UtcNow.
        if (ret == DateTime.MinValue || ret == DateTime.MaxValue || !ret.HasValue)
            ret = DateTime.UtcNow;

        return ret.Value;
    }

    /// <summary>
    ///     Returns <see cref="DateTime.UtcNow"/> if the value is Max or Min value
    /// </summary>
    public static DateTime MaxCoalesceUtcNow(this DateTime dateTime, params DateTime?[] dateTimes)
    {
        foreach (var thisDateTime in dateTimes)
        {
            if (thisDateTime.HasValue && thisDateTime.Value > dateTime)
                dateTime = thisDateTime.Value;
        }

        // MinValue or MaxValue after the max pass count as unset and become UtcNow.
        if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
            dateTime = DateTime.UtcNow;

        return dateTime;
    }

    /// <summary>
    /// Smallest of the value and any non-null extras.
    /// </summary>
    public static DateTime Min(this DateTime dateTime, params DateTime?[] dateTimes)
    {
        foreach (var thisDateTime in dateTimes)
        {
            if (thisDateTime.HasValue && thisDateTime.Value < dateTime)
                dateTime = thisDateTime.Value;
        }

        return dateTime;
    }

    /// <summary>
    ///     Change the datetime's kind to UTC.
    ///     <para>MongoDB does not currently have a way to hydrate DateTime's with a UTC kind, so we must manually
    ///     set it and do our own conversions.</para>
    /// </summary>
    public static DateTime ConvertKindToUTC(this DateTime dateTime) => DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);

    /// <summary>
    ///     Change the datetime's kind to UTC.
    ///     <para>MongoDB does not currently have a way to hydrate DateTime's with a UTC kind, so we must manually
    ///     set it and do our own conversions.</para>
    /// </summary>
    public static DateTime? ConvertKindToUTC(this DateTime? dateTime) => dateTime.HasValue ? (dateTime.Value).ConvertKindToUTC() : dateTime;
}
