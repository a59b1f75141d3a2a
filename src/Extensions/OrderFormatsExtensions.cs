using System;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class OrderFormatsExtensions
{
    /// <summary>
    ///     Determines whether only one flag is set in the given value.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <returns><c>true</c> if only one flag is set; otherwise, <c>false</c>.</returns>
    public static bool IsOneFlagSet(this OrderFormats value)
    {
        return value.CountSetFlags() == 1;
    }

    /// <summary>
    /// Only an exact System value counts; a combination including System does not.
    /// </summary>
    public static bool IsSystemFlag(this OrderFormats value)
    {
        return value == OrderFormats.System;
    }

    public static bool IsAnySet(this OrderFormats value, OrderFormats flag)
    {
        return (value & flag) != 0;
    }

    /// <summary>
    ///     Counts the number of flags that are set in the given value.
    /// </summary>
    /// <param name="value">The value to count flags in.</param>
    /// <returns>The number of flags that are set in the given value.</returns>
    public static int CountSetFlags(this OrderFormats value)
    {
        // Ignore Any flags that are not System, not needed
        value &= OrderFormats.SystemAll;
        // As with days, the loop runs past 64 bits; shifted-out flags are zero and add nothing.
        var bitsToScan = 192;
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
}
