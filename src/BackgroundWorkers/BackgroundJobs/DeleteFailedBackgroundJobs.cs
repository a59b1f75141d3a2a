/*
 * Recurring job that asks the background worker to delete failed jobs older than a configured
 * retention period. It runs on the recurring-jobs queue with two retries and never runs
 * concurrently with itself.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;
using Microsoft.Extensions.Options;
using System.ComponentModel;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.BackgroundJobs;

public class DeleteFailedBackgroundJobs(IBackgroundWorker backgroundWorker, IOptions<DeleteFailedBackgroundJobOptions> options) : IBackgroundJob
{
    /// <summary>
    /// Construction fails if the options or their cron expression are missing, which is why
    /// ExecuteAsync can dereference _options without a check.
    /// </summary>
    private readonly DeleteFailedBackgroundJobOptions? _options = options?.Value?.CronExpression != null ? options.Value : throw new ArgumentNullException(nameof(DeleteFailedBackgroundJobOptions));

    /// <summary>
    /// Every instance returns the same fixed Guid on every call.
    /// </summary>
    public Guid JobId => Guid.Parse("2a6e95a5-21dd-42c1-9754-3b09ea6bcf6e");

    [DisplayName("DeleteFailedBackgroundJobs")]
    [BackgroundWorkerOptions("recurring-jobs", 2, disallowConcurrentExecution: true)]
    public async Task ExecuteAsync(Guid jobId, CancellationToken cancellationToken)
    {
        // RetentionPeriod is read as whole days; for example, 30 becomes a 30-day span.
        await backgroundWorker.DeleteFailedJobs(TimeSpan.FromDays(_options!.RetentionPeriod), cancellationToken);
    }
}
