/*
 * Holds one cron expression string for a scheduled job.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions
{
    public class CronExpressionJobOptions
    {
        public string CronExpression { get; set; }
    }
}
