/*
 * Evaluate is synchronous and returns a HangfireStallState rather than a bare status.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

public interface IHangfireStallDetector
{
    HangfireStallState Evaluate();
}
