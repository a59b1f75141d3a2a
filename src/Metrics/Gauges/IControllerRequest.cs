/*
 * Metric tracking controller requests through paired Start and Finish calls.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public interface IControllerRequest : IMetric
{
	void Start();
	void Finish();
}
