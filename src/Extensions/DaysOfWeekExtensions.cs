using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class DaysOfWeekExtensions
{
    /// <summary>
    /// Moves a single day by the given number of days, wrapping around the week in either
    /// direction; the list order fixes which day follows which.
    /// </summary>
    public static DayOfWeekTypes AddDays(this DayOfWeekTypes dayOfWeek, int days)
    {
        // All is returned unchanged, since shifting every day still gives every day.
        if(dayOfWeek == DayOfWeekTypes.All)
        {
            return dayOfWeek;
        }

        // Values above 64 are combinations or unknown bits, which this method does not shift.
        if ((int) dayOfWeek > 64)
        {
            throw new NotImplementedException();
        }

        var daysArray = new List<DayOfWeekTypes>
            {DayOfWeekTypes.Saturday, DayOfWeekTypes.Sunday, DayOfWeekTypes.Monday, DayOfWeekTypes.Tuesday, DayOfWeekTypes.Wednesday, DayOfWeekTypes.Thursday, DayOfWeekTypes.Friday};

        // A combined value of 64 or less is not in the list, so IndexOf gives -1 and the result is
        // counted from that position.
        var currentDayIndex = daysArray.IndexOf(dayOfWeek);

        // C# remainder keeps the sign of the dividend, so a negative sum is pulled back into
        // range: index 1 with -9 gives -8 % 7 = -1, then 7 + -1 = 6.
        var newIndex = currentDayIndex + days < 0
            ? daysArray.Count + ((currentDayIndex + days) % daysArray.Count)
            : (currentDayIndex + days) % daysArray.Count;

        // The extra modulo covers a negative sum that is an exact multiple of 7: -7 % 7 is 0, so
        // newIndex becomes 7 and would be out of range without it.
        return daysArray[newIndex % daysArray.Count];
    }


    public static DayOfWeekTypes ToPreviousDay(this DayOfWeekTypes dayOfWeek)
    {
        // Empty or combined values have no single previous day and are returned as they are.
        if (!dayOfWeek.IsOneFlagSet())
        {
            return dayOfWeek;
        }

        return dayOfWeek switch
        {
            DayOfWeekTypes.Monday => DayOfWeekTypes.Sunday,
            DayOfWeekTypes.Tuesday => DayOfWeekTypes.Monday,
            DayOfWeekTypes.Wednesday => DayOfWeekTypes.Tuesday,
            DayOfWeekTypes.Thursday => DayOfWeekTypes.Wednesday,
            DayOfWeekTypes.Friday => DayOfWeekTypes.Thursday,
            DayOfWeekTypes.Saturday => DayOfWeekTypes.Friday,
            DayOfWeekTypes.Sunday => DayOfWeekTypes.Saturday,
            _ => dayOfWeek
        };
    }

    public static DayOfWeekTypes ToNextDay(this DayOfWeekTypes dayOfWeek)
    {
        if (!dayOfWeek.IsOneFlagSet())
        {
            return dayOfWeek;
        }

        // Sunday is the highest single flag, so doubling it would leave the defined days; the week
        // wraps to Monday by hand.
        if (dayOfWeek == DayOfWeekTypes.Sunday)
        {
            return DayOfWeekTypes.Monday;
        }

        // Single day flags are powers of two, so doubling moves to the next flag, e.g. Monday's
        // bit times 2 is Tuesday's bit.
        return (DayOfWeekTypes) ((int) dayOfWeek * 2);
    }

    /// <summary>
    /// Unknown DayOfWeek values throw rather than map to no day.
    /// </summary>
    public static DayOfWeekTypes ToDayOfWeekTypes(this DayOfWeek dayOfWeek)
    {
        return dayOfWeek switch
        {
            System.DayOfWeek.Sunday => DayOfWeekTypes.Sunday,
            System.DayOfWeek.Monday => DayOfWeekTypes.Monday,
            System.DayOfWeek.Tuesday => DayOfWeekTypes.Tuesday,
            System.DayOfWeek.Wednesday => DayOfWeekTypes.Wednesday,
            System.DayOfWeek.Thursday => DayOfWeekTypes.Thursday,
            System.DayOfWeek.Friday => DayOfWeekTypes.Friday,
            System.DayOfWeek.Saturday => DayOfWeekTypes.Saturday,
            _ => throw new ArgumentOutOfRangeException(nameof(dayOfWeek), dayOfWeek, null)
        };
    }


    /// <summary>
    ///     Determines whether only one flag is set in the given value.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns><c>true</c> if only one flag is set; otherwise, <c>false</c>.</returns>
    public static bool IsOneFlagSet(this DayOfWeekTypes value)
    {
        return value.CountSetFlags() == 1;
    }

    public static bool IsAnySet(this DayOfWeekTypes value, DayOfWeekTypes flag)
    {
        return (value & flag) != 0;
    }

    /// <summary>
    ///     Counts the number of flags that are set in the given value.
    /// </summary>
    /// <param name="value">The value to count flags in.</param>
    /// <returns>The number of flags that are set in the given value.</returns>
    public static int CountSetFlags(this DayOfWeekTypes value)
    {
        // Bits outside All are cleared first so unknown flags never count.
        value &= DayOfWeekTypes.All;
        // The loop runs past the 64 bits of a ulong; once the flag shifts out it is zero and adds
        // nothing.
        var bitsToScan = 128;
        var count = 0;
        ulong flag = 1;
        var input = Convert.ToUInt64(value);

        for (var i = 0; i < bitsToScan; i++)
        {
            if ((flag & input) != 0)
            {
                count++;
            }

            flag <<= 1;
        }

        return count;
    }

    /// <summary>
    /// Checks if the current day of week contains the specified date and time.
    /// </summary>
    /// <param name="dayOfWeek">The day of week to check.</param>
    /// <param name="dateTime">The date and time to check.</param>
    /// <param name="timeZoneId">The time zone ID.</param>
    /// <returns>True if the current day of week contains the specified date and time, false otherwise.</returns>
    public static bool Contains(this DayOfWeekTypes dayOfWeek, DateTime dateTime, string timeZoneId)
    {
        // The UTC instant is moved into the given zone first, so the weekday is the local one, not
        // the UTC one.
        var date = dateTime.ConvertFromUtc(timeZoneId);

        return dayOfWeek.HasFlag(date.DayOfWeek.ToDayOfWeekTypes());
    }
}
