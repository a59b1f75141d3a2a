/*
 * Turns an attempt number into a retry delay of n(n+1)/3 seconds. Example: attempt 1 becomes 13,
 * giving 60 seconds, and attempt 200 gives 13400, which is capped at 3600.
 */
using System;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Services;

public static class JobRetryService
{
    public static Func<long, int> DelayInSecondsByAttemptFunc => GetDelayInSeconds;

    private static int GetDelayInSeconds(long attempt)
    {
        var cleanAttempt = Math.Clamp(attempt, 13, 200);
        var result = cleanAttempt * (cleanAttempt + 1) / 3;
        return (int) Math.Clamp(result, 1, 3600);
    }
}
