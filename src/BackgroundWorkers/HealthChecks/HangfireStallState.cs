namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

/// <summary>
/// The verdict of one evaluation of the Hangfire dequeue loop.
/// </summary>
public sealed class HangfireStallState
{
    private HangfireStallState(
        HangfireStallStatus status,
        long enqueued,
        TimeSpan withoutProgress,
        string detail)
    {
        Status = status;
        Enqueued = enqueued;
        WithoutProgress = withoutProgress;
        Detail = detail;
    }

    public HangfireStallStatus Status { get; }

    /// <summary>Jobs enqueued when this state was recorded.</summary>
    public long Enqueued { get; }

    /// <summary>
    /// How long jobs have been waiting without anything completing.  Zero unless
    /// the status is <see cref="HangfireStallStatus.Waiting"/> or
    /// <see cref="HangfireStallStatus.Stalled"/>.
    /// </summary>
    public TimeSpan WithoutProgress { get; }

    public string Detail { get; }

    public static HangfireStallState Progressing(long enqueued) =>
        new(HangfireStallStatus.Progressing, enqueued, TimeSpan.Zero, "Jobs are completing.");

    /// <summary>
    /// Enqueued is fixed at zero here because this state is only produced when nothing is queued.
    /// </summary>
    public static HangfireStallState Idle() =>
        new(HangfireStallStatus.Idle, 0, TimeSpan.Zero, "Nothing enqueued.");

    public static HangfireStallState Waiting(long enqueued, TimeSpan withoutProgress) =>
        new(HangfireStallStatus.Waiting, enqueued, withoutProgress,
            $"{enqueued} job(s) enqueued, no completions for {withoutProgress:g}.");

    /// <summary>
    /// Detail is passed to the unhealthy result, so it appears in health check output.
    /// </summary>
    public static HangfireStallState Stalled(long enqueued, TimeSpan withoutProgress) =>
        new(HangfireStallStatus.Stalled, enqueued, withoutProgress,
            $"{enqueued} job(s) enqueued and nothing has completed for {withoutProgress:g}. The Hangfire fetch loop is wedged.");

    /// <summary>
    /// Enqueued is zero because no statistics were read, not because the queue is empty.
    /// </summary>
    public static HangfireStallState StorageUnavailable(string reason) =>
        new(HangfireStallStatus.StorageUnavailable, 0, TimeSpan.Zero, $"Job storage could not be queried, so no conclusion was drawn: {reason}");
}
