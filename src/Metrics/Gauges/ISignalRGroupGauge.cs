/*
 * Contract for two per-name counts: connections opened and closed, and groups joined and left.
 */
using Weltetor.Wildcat.Shared.Metrics.Background;

namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public interface ISignalRGroupGauge : IMetric
{
    void Join(string group);

    void Leave(string group);
    
    void Connect(string group);
    
    void Disconnect(string group);
}
