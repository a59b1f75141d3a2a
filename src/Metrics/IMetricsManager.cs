/*
 * Registers counters, gauges and histograms under a name and description, hands them out by name,
 * or adjusts a named metric directly.
 */
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Metrics.Histograms;

namespace Weltetor.Wildcat.Shared.Metrics;

public interface IMetricsManager
{
	void InitializeCounter(string name, string description, params string[] labels);
	void InitializeGauge(string name, string description, params string[] labels);
	/// <summary>
	/// Histograms alone take a bucket array in addition to the labels.
	/// </summary>
	void InitializeHistogram(string name, string description, double[] buckets, params string[] labels);

	/// <summary>
	/// Unlike the typed getters below it, GetMetric returns a nullable metric.
	/// </summary>
	IMetric? GetMetric(string name);
	IGauge GetGauge(string name, params string[] labels);
	ICounter GetCounter(string name, params string[] labels);
	IHistogram GetHistogram(string name, params string[] labels);

	void Increase(string name, double increment = 1, params string[] labels);
	void Decrease(string name, double decrement = 1, params string[] labels);
	void Set(string name, double value, params string[] labels);
}
