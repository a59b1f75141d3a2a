/*
 * Adds a retention period, counted in days, to the cron job settings.
 */
using Weltetor.Wildcat.Shared.ConfigurationOptions;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;

public class DeleteFailedBackgroundJobOptions : CronExpressionJobOptions
{
    public int RetentionPeriod { get; set; }
}
