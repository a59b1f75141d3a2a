/*
 * Compares two times to the minute, ignoring seconds and smaller parts, and treats them as equal
 * when their truncated gap is within a minute offset. It checks the date, then the hour, then the
 * minute. At the first level that differs it returns the sign of the difference, unless the gap is
 * small enough to count as equal.
 */
namespace Weltetor.Wildcat.Shared.Common;

public class MinutePrecisionDateTimeCompareStrategy : IDateTimeCompareStrategy
{
    private int _minuteOffset;

    public MinutePrecisionDateTimeCompareStrategy(int minuteOffset)
    {
        // Offsets outside 1 to 59 become 0, so only times in the same truncated minute compare
        // equal.
        _minuteOffset = minuteOffset > 0 && minuteOffset < 60 ? minuteOffset : 0;
    }

    public int Compare(DateTime firstTime, DateTime secondTime)
    {
        var difference = firstTime.AddTicks(-(firstTime.Ticks % TimeSpan.TicksPerMinute))
                         - secondTime.AddTicks(-(secondTime.Ticks % TimeSpan.TicksPerMinute));
        // Seconds are dropped from both times, so the gap is a whole number of minutes.
        var minuteDifference = (int) Math.Abs(difference.TotalMinutes);

        // Compare by date
        if (firstTime.Date < secondTime.Date)
        {
            // Example with offset 5: 23:59:30 on one day and 00:01:10 the next truncate to a
            // 2-minute gap, so they compare as 0 even though their dates differ.
            if (minuteDifference <= _minuteOffset)
            {
                return 0;
            }
            return -1;
        }

        if (firstTime.Date > secondTime.Date)
        {
            if (minuteDifference <= _minuteOffset)
            {
                return 0;
            }
            return 1;
        }

        // Compare by hour
        if (firstTime.Hour < secondTime.Hour)
        {
            if (minuteDifference <= _minuteOffset)
            {
                return 0;
            }
            return -1;
        }

        if (firstTime.Hour > secondTime.Hour)
        {
            if (minuteDifference <= _minuteOffset)
            {
                return 0;
            }
            return 1;
        }

        // Compare by minute
        return CompareMinutes(firstTime.Minute, secondTime.Minute);
    }

    /// <summary>
    /// Reached only when date and hour match, so the difference of the minute fields equals the
    /// truncated gap.
    /// </summary>
    private int CompareMinutes(int minuteOne, int minuteTwo)
    {
        var differenceMinutes = Math.Abs(minuteOne - minuteTwo);
        if (minuteOne < minuteTwo)
        {
            if (differenceMinutes <= _minuteOffset)
            {
                return 0;
            }
            return -1;
        }

        if (minuteOne > minuteTwo)
        {
            if (differenceMinutes <= _minuteOffset)
            {
                return 0;
            }
            return 1;
        }

        return 0;
    }
}
