/*
 * Reads a correlation id from a Hangfire job's first argument, and gives null when that argument
 * is not a Guid.
 */
using Hangfire;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;

public static class HangfireContextExtensions
{
    public static Guid? GetCorrelationId(this JobActivatorContext context)
    {
        if (context.BackgroundJob.Job.Args[0] is not Guid correlationId)
            return null;
        
        return correlationId;
    }
}
