namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

/// <summary>
/// Decides whether the Hangfire dequeue loop has wedged.
/// </summary>
public interface IHangfireStallDetector
{
    /// <summary>
    /// Samples the job storage and updates the stall clock.
    ///
    /// Must be called on a schedule: the stall verdict is only as fresh as the
    /// most recent sample.
    /// </summary>
    HangfireStallState Evaluate();
}
