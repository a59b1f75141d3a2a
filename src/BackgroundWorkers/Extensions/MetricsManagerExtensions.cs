/*
 * Declares the Hangfire metrics with the metrics manager before any values are recorded. Gauges
 * track current job counts per state, plus in-progress counts for API jobs and background jobs.
 * Counters track successes and failures for those two job kinds. Some metrics take a third string
 * argument, named after what they are broken down by, which the rest omit.
 */
using Weltetor.Wildcat.Shared.Metrics;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;

public static class MetricsManagerExtensions
{
    public static void InitialzieHangfireMetrics(this IMetricsManager metricsManager)
    {
        metricsManager.InitializeGauge("hangfire_current_workers", "Number of hangfire workers per server");
        metricsManager.InitializeGauge("hangfire_current_recurring", "Number of hangfire recurring jobs");
        // Among the per-state gauges, only the enqueued count takes the extra "queue" argument.
        metricsManager.InitializeGauge("hangfire_current_enqueued", "Number of hangfire jobs enqueued", "queue");
        metricsManager.InitializeGauge("hangfire_current_scheduled", "Number of hangfire jobs scheduled");
        metricsManager.InitializeGauge("hangfire_current_processing", "Number of hangfire jobs processing");
        metricsManager.InitializeGauge("hangfire_current_succeeded", "Number of hangfire jobs succeeded");
        metricsManager.InitializeGauge("hangfire_current_failed", "Number of hangfire jobs failed");
        metricsManager.InitializeGauge("hangfire_current_deleted", "Number of hangfire jobs deleted");
        metricsManager.InitializeGauge("hangfire_current_retries", "Number of hangfire jobs retries");
        metricsManager.InitializeGauge("hangfire_current_awaiting", "Number of hangfire jobs awaiting");
        // The API job in-progress gauge and its success and failure counters all share the
        // "api_job" argument.
        metricsManager.InitializeGauge("hangfire_current_api_jobs", "Number of hangfire api jobs currently in progress", "api_job");
        metricsManager.InitializeCounter("hangfire_api_jobs_success_count", "Number of hangfire api jobs executed", "api_job");
        metricsManager.InitializeCounter("hangfire_api_jobs_failure_count", "Number of hangfire api job failures", "api_job");
        // The background job gauge and its two counters mirror the API job trio, using
        // "background_job" instead.
        metricsManager.InitializeGauge("hangfire_current_background_jobs", "Number of hangfire background jobs currently in progress", "background_job");
        metricsManager.InitializeCounter("hangfire_background_jobs_success_count", "Number of hangfire background jobs executed", "background_job");
        metricsManager.InitializeCounter("hangfire_background_jobs_failure_count", "Number of hangfire background job failures", "background_job");
    }
}
