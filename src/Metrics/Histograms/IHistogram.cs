/*
 * Histogram metric that records observed values under optional label values.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Histograms;

public interface IHistogram : IMetric
{
	void Observe(double value, params string[] labels);
}
