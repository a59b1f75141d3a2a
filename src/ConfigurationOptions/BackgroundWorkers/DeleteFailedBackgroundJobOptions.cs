/*
 * Cron job options plus a retention period for deleting failed background jobs.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions.BackgroundWorkers;

public class DeleteFailedBackgroundJobOptions : CronExpressionJobOptions
{
    public int RetentionPeriod { get; set; }
}
