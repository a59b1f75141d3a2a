/*
 * Gauge metric that can rise, fall or be set outright, per label values.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public interface IGauge : IMetric
{
	void Increase(double increment = 1, params string[] labels);
	void Decrease(double decrement = 1, params string[] labels);
	void Set(double value, params string[] labels);
}
