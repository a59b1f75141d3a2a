/*
 * Counter metric raised by an amount, one by default, per label values.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Counters;

public interface ICounter : IMetric
{
	void Increase(double increment = 1, params string[] label);
}
