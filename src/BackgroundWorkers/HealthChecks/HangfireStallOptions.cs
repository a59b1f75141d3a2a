namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

/// <summary>
/// Tunes how long the Hangfire dequeue loop may sit idle with work queued before
/// the process is declared dead.
/// </summary>
public class HangfireStallOptions
{
    /// <summary>
    /// Time without a job completing, while jobs are waiting in the queue, before
    /// the liveness check reports unhealthy.
    ///
    /// This must outlast the longest healthy gap between two job completions.
    /// </summary>
    public TimeSpan StallThreshold { get; set; } = DefaultStallThreshold;

    /// <summary>
    /// Used when nothing overrides the property; raising it delays detection, lowering it risks
    /// restarts during long jobs.
    /// </summary>
    public static readonly TimeSpan DefaultStallThreshold = TimeSpan.FromMinutes(15);
}
