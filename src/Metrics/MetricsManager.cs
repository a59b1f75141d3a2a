/*
 * Holds named metrics in a concurrent dictionary. Initialize* methods register a metric with a
 * description and throw if the name is taken. Get* methods create a metric with a generic
 * description on first request and return the existing one afterwards. Increase, Decrease and Set
 * only look metrics up by name and never create one, so the metric must already be registered.
 */
using System.Collections.Concurrent;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Metrics.Histograms;

namespace Weltetor.Wildcat.Shared.Metrics;

public class MetricsManager : IMetricsManager
{
    private readonly ConcurrentDictionary<string, IMetric> _metrics;

    public MetricsManager()
    {
        _metrics = new ConcurrentDictionary<string, IMetric>();
    }

    public void Increase(string name, double increment = 1, params string[] labels)
    {
        // Increase accepts counters and gauges, and any other metric type throws.
        if (!_metrics.TryGetValue(name, out var metric)) throw new ApplicationException($"Missing metric {name}");

        if (metric is ICounter counter)
        {
            counter.Increase(increment, labels);
            return;
        }

        if (metric is IGauge gauge)
        {
            gauge.Increase(increment, labels);
            return;
        }

        throw new ApplicationException($"Metric with type {metric.GetType().Name} is not supported");
    }

    public void Decrease(string name, double decrement = 1, params string[] labels)
    {
        // A missing name and a metric that is not a gauge both produce the same "Missing gauge"
        // error.
        if (GetMetric(name) is not IGauge gauge) throw new ApplicationException($"Missing gauge {name}");

        gauge.Decrease(decrement, labels);
    }

    public void Set(string name, double value, params string[] labels)
    {
        if (GetMetric(name) is not IGauge gauge) throw new ApplicationException($"Missing gauge {name}");

        gauge.Set(value, labels);
    }

    public ICounter GetCounter(string name, params string[] labels)
    {
        // The labels only take effect when the metric is first created. For example,
        // GetCounter("x", "a") followed by GetCounter("x", "b") returns the counter labelled "a".
        if (_metrics.GetOrAdd(name,
                key => new BaseCounter(key, $"Generic counter for {key}", labels)) is not ICounter counter)
            throw new ApplicationException($"Metric {name} is not a counter");

        return counter;
    }

    public IHistogram GetHistogram(string name, params string[] labels)
    {
        // A name already registered as a counter or gauge makes this throw rather than return a
        // histogram.
        if (_metrics.GetOrAdd(name,
                key => new BaseHistogram(key, $"Generic histogram for {key}", null, labels)) is not IHistogram
            histogram)
            throw new ApplicationException($"Metric {name} is not a histogram");

        return histogram;
    }

    public IGauge GetGauge(string name, params string[] labels)
    {
        if (_metrics.GetOrAdd(name,
                key => new BaseGauge(key, $"Generic gauge for {key}", labels)) is not IGauge gauge)
            throw new ApplicationException($"Metric {name} is not a gauge");

        return gauge;
    }

    public IMetric? GetMetric(string name)
    {
        if (_metrics.TryGetValue(name, out var metric)) return metric;

        return null;
    }

    public void InitializeCounter(string name, string description, params string[] labels)
    {
        // The counter is built before TryAdd, so on a duplicate name the new instance is discarded
        // and an exception is thrown.
        var counter = new BaseCounter(name, description, labels);

        if (!_metrics.TryAdd(name, counter)) throw new ApplicationException($"Metric {name} already exists");
    }

    public void InitializeGauge(string name, string description, params string[] labels)
    {
        var gauge = new BaseGauge(name, description, labels);

        if (!_metrics.TryAdd(name, gauge)) throw new ApplicationException($"Metric {name} already exists");
    }

    public void InitializeHistogram(string name, string description, double[]? buckets, params string[] labels)
    {
        var histogram = new BaseHistogram(name, description, buckets, labels);

        if (!_metrics.TryAdd(name, histogram)) throw new ApplicationException($"Metric {name} already exists");
    }
}
