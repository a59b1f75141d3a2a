/*
 * Contract for counting named background jobs between their start and finish.
 */
using Weltetor.Wildcat.Shared.Metrics.Quartz;

namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public interface IBackgroundJobGauge : IMetric
{
    void Start(string job);

    void Finish(string job);
}
