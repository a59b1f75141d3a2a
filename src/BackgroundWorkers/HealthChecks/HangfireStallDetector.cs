using Hangfire.Storage.Monitoring;
using Serilog;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

/// <summary>
/// Tracks whether the Hangfire dequeue loop is doing useful work.
///
/// The detector itself holds no reference to Hangfire storage.  The owner of the
/// process supplies the statistics provider, which keeps this class free of
/// connection handling and straightforward to exercise with a controlled clock
/// and a fabricated statistics source.
///
/// <para>
/// A stall is reported only when both hold for at least
/// <see cref="HangfireStallOptions.StallThreshold"/>: jobs are waiting in the
/// queue and nothing has completed.  "Nothing completed" is measured with jobs
/// that succeeded, failed or were deleted, which together are the jobs that have
/// finished one way or another.
/// </para>
/// </summary>
public class HangfireStallDetector : IHangfireStallDetector
{
    private readonly HangfireStallOptions _options;
    private readonly TimeProvider _timeProvider;
    private readonly Func<StatisticsDto>? _statisticsProvider;
    private readonly ILogger? _logger;

    private readonly object _gate = new();

    /// <summary>
    /// Minus one cannot equal a real sum of counts, so the first evaluation always counts as
    /// progress and sets the baseline.
    /// </summary>
    private long _lastCompletedCount = -1;
    private DateTimeOffset _lastProgressAt;
    private bool _stallReported;

    public HangfireStallDetector(
        HangfireStallOptions options,
        TimeProvider timeProvider,
        Func<StatisticsDto> statisticsProvider,
        ILogger logger)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _timeProvider = timeProvider ?? throw new ArgumentNullException(nameof(timeProvider));
        _statisticsProvider = statisticsProvider ?? throw new ArgumentNullException(nameof(statisticsProvider));
        _logger = logger;

        // The stall clock starts at construction, so a stall can be reported no sooner than one
        // threshold after startup.
        _lastProgressAt = _timeProvider.GetUtcNow();
    }

    public HangfireStallState Evaluate()
    {
        var now = _timeProvider.GetUtcNow();

        StatisticsDto? statistics;
        try
        {
            statistics = _statisticsProvider();
        }
        catch (Exception ex)
        {
            // Storage being unreachable is not a stall and must never cause the
            // pod to be restarted, so the clock is reset rather than allowed to run.
            return Reset(now, HangfireStallState.StorageUnavailable(ex.Message));
        }

        if (statistics is null)
        {
            return Reset(now, HangfireStallState.StorageUnavailable("The job storage returned no statistics."));
        }

        // Any job leaving the queue by success, failure or deletion counts as progress; a change
        // in either direction resets the clock, including counters falling after stats expire.
        var completedCount = statistics.Succeeded + statistics.Failed + statistics.Deleted;
        var enqueued = statistics.Enqueued;

        // Statistics are fetched outside the lock so a slow storage call never blocks other
        // evaluations; only the baseline and clock are guarded.
        lock (_gate)
        {
            if (completedCount != _lastCompletedCount)
            {
                // The first observation also lands here: there is no baseline to
                // compare against, so the clock starts now with nothing reported.
                _lastCompletedCount = completedCount;
                return ResetLocked(now, HangfireStallState.Progressing(enqueued));
            }

            // An empty queue cannot be stalled, so the clock restarts and a stall needs the full
            // threshold after work arrives.
            if (enqueued <= 0)
            {
                return ResetLocked(now, HangfireStallState.Idle());
            }

            var withoutProgress = now - _lastProgressAt;
            if (withoutProgress < _options.StallThreshold)
            {
                // With the default 15 minutes, a queue untouched for 10 minutes reports Waiting
                // and stays healthy.
                return HangfireStallState.Waiting(enqueued, withoutProgress);
            }

            var state = HangfireStallState.Stalled(enqueued, withoutProgress);
            // Logs the error once per stall episode; later evaluations keep returning Stalled
            // without repeating it.
            if (!_stallReported)
            {
                _stallReported = true;
                _logger?.Error(
                    "Hangfire dequeue appears wedged: {Enqueued} job(s) enqueued and no job has completed for {WithoutProgress}. " +
                    "Reporting unhealthy so the pod is replaced.",
                    enqueued, withoutProgress);
            }

            return state;
        }
    }

    private HangfireStallState Reset(DateTimeOffset now, HangfireStallState state)
    {
        lock (_gate)
        {
            return ResetLocked(now, state);
        }
    }

    /// <summary>
    /// Caller must hold the gate. Any non-stalled outcome that resets the clock also clears the
    /// reported flag and logs recovery once.
    /// </summary>
    private HangfireStallState ResetLocked(DateTimeOffset now, HangfireStallState state)
    {
        _lastProgressAt = now;

        if (_stallReported)
        {
            _stallReported = false;
            _logger?.Information("Hangfire dequeue recovered: {Detail}", state.Detail);
        }

        return state;
    }
}
