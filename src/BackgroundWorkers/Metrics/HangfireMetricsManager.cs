/*
 * Publishes Hangfire storage figures as Prometheus gauges that are refreshed on each scrape. The
 * constructor looks up ten gauges by name from the metrics manager and keeps null wherever the
 * returned metric is not an IGauge. Initialize must be called to hook UpdateHangfireMetrics into
 * the default Prometheus registry. That method then queries the current job storage's monitoring
 * API each time metrics are collected.
 */
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Gauges;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Metrics;

public class HangfireMetricsManager : IHangfireMetricsManager
{
    private readonly IGauge? _workersGauge;
    private readonly IGauge? _recurringGauge;
    private readonly IGauge? _enqueuedGague;
    private readonly IGauge? _scheduledGauge;
    private readonly IGauge? _processingGauge;
    private readonly IGauge? _succeededGauge;
    private readonly IGauge? _failedGauge;
    private readonly IGauge? _deletedGauge;
    private readonly IGauge? _retriesGauge;
    private readonly IGauge? _awaitingGauge;

    public HangfireMetricsManager(IMetricsManager metricsManager)
    {
        _workersGauge = metricsManager.GetMetric("hangfire_current_workers") as IGauge;
        _recurringGauge = metricsManager.GetMetric("hangfire_current_recurring") as IGauge;
        _enqueuedGague = metricsManager.GetMetric("hangfire_current_enqueued") as IGauge;
        _scheduledGauge = metricsManager.GetMetric("hangfire_current_scheduled") as IGauge;
        _processingGauge = metricsManager.GetMetric("hangfire_current_processing") as IGauge;
        _succeededGauge = metricsManager.GetMetric("hangfire_current_succeeded") as IGauge;
        _failedGauge = metricsManager.GetMetric("hangfire_current_failed") as IGauge;
        _deletedGauge = metricsManager.GetMetric("hangfire_current_deleted") as IGauge;
        _retriesGauge = metricsManager.GetMetric("hangfire_current_retries") as IGauge;
        _awaitingGauge = metricsManager.GetMetric("hangfire_current_awaiting") as IGauge;
    }

    public void Initialize()
    {
        // Runs just before each collection, so the storage is queried on every scrape rather than
        // on a timer.
        Prometheus.Metrics.DefaultRegistry.AddBeforeCollectCallback(UpdateHangfireMetrics);
    }

    private void UpdateHangfireMetrics()
    {
        var monitoringApi = global::Hangfire.JobStorage.Current.GetMonitoringApi();

        // Worker counts are summed across every server; for example, servers with 10 and 20
        // workers give 30, and no servers give 0.
        var totalWorkers = 0;
        foreach (var server in monitoringApi.Servers())
        {
            totalWorkers += server.WorkersCount;
        }
        _workersGauge.Set(totalWorkers);

        var queues = monitoringApi.Queues();
        // Sets one enqueued value per queue and passes the queue name along with its count, so a
        // queue holding 5 jobs is reported as 5 under its own name.
        foreach (var queue in queues)
        {
            var enqueuedCount = monitoringApi.EnqueuedCount(queue.Name);
            _enqueuedGague.Set(enqueuedCount, queue.Name);
        }

        // The remaining gauges all come from a single statistics call.
        var stats = monitoringApi.GetStatistics();
        _recurringGauge.Set(stats.Recurring);
        _scheduledGauge.Set(stats.Scheduled);
        _processingGauge.Set(stats.Processing);
        _succeededGauge.Set(stats.Succeeded);
        _failedGauge.Set(stats.Failed);
        _deletedGauge.Set(stats.Deleted);
        // Retries and Awaiting are nullable, and when the storage gives no value the gauge is left
        // at whatever it held before instead of being reset.
        if (stats.Retries.HasValue)
        {
            _retriesGauge.Set(stats.Retries.Value);
        }
        if (stats.Awaiting.HasValue)
        {
            _awaitingGauge.Set(stats.Awaiting.Value);
        }
    }
}
