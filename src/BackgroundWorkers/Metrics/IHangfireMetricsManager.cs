/*
 * A single Initialize call that takes no arguments and returns nothing.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Metrics;

public interface IHangfireMetricsManager
{
    void Initialize();
}
