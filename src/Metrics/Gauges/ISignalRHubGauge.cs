/*
 * Metric updated on each connect and disconnect, keyed by hub name.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public interface ISignalRHubGauge : IMetric
{
	void Connect(string hub);
	void Disconnect(string hub);
}
