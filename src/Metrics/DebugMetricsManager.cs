/*
 * Keeps an in-memory registry of metrics keyed by name in a static concurrent dictionary, so every
 * instance of the manager reads and writes the same set. Metrics enter the registry in two ways.
 * The Initialize methods keep any metric already stored under a name. The Get methods create a
 * debug counter, gauge or histogram the first time a name is asked for. The name-based Increase,
 * Decrease and Set methods only look metrics up and never create one, so a name must be registered
 * first or they throw ArgumentException.
 */
namespace Weltetor.Wildcat.Shared.Metrics;

using System.Collections.Concurrent;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Metrics.Histograms;
using IGauge = Weltetor.Wildcat.Shared.Metrics.Gauges.IGauge;
using IHistogram = Weltetor.Wildcat.Shared.Metrics.Histograms.IHistogram;

public class DebugMetricsManager : IMetricsManager
{
    #region Private Members

    /// <summary>
    /// Static, so the registry belongs to no single manager and all of them share it; keys use the
    /// default ordinal string comparison, so "Requests" and "requests" are two different metrics.
    /// </summary>
    private static readonly IDictionary<string, IMetric> _metrics = new ConcurrentDictionary<string, IMetric>();

    #endregion Private Members

    #region Public Methods

    /// <summary>
    /// Any non-null label is wrapped in a one-element array, so "GET" becomes ["GET"], matching the
    /// params form used by the metric methods.
    /// </summary>
    [Obsolete]
    /// <summary>
    /// The single-label overloads pass no label when it is null.
    /// </summary>
    private static string[] Labels(string label) => label == null ? Array.Empty<string>() : new[] { label };

    public void Decrease(string name, double decrement = 1, string label = null)
    {
        // GetMetric returns null for an unregistered name and null matches no type pattern, so a
        // missing name and a non-gauge metric both end in the ArgumentException below.
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Decrease(decrement, Labels(label));
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a gauge with label {label}");
    }

    public void Decrease(string name, double decrement = 1, params string[] labels)
    {
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Decrease(decrement, labels);
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a gauge with label {string.Join(",", labels)}");
    }

    public Weltetor.Wildcat.Shared.Metrics.Counters.ICounter GetCounter(string name, params string[] labels)
    {
        // Lock-free fast path: an existing metric is returned only if it is a counter, and any
        // other kind under that name throws.
        if (_metrics.TryGetValue(name, out var metric))
        {
            if (metric is Weltetor.Wildcat.Shared.Metrics.Counters.ICounter counter)
            {
                return counter;
            }

            throw new ArgumentException($"Debug metrics manager contains a metric with name {name} but it is not a counter");
        }

        // The lookup is repeated inside the lock because another thread may have added the name
        // after the first check; creating under the shared lock means concurrent GetCounter,
        // GetGauge and GetHistogram calls for a new name build only one metric.
        lock (_metrics)
        {
            if (_metrics.TryGetValue(name, out metric))
            {
                return metric as Weltetor.Wildcat.Shared.Metrics.Counters.ICounter;
            }

            // Labels from the creating call define the counter; later calls for the same name
            // return it and their labels are not applied.
            metric = new DebugCounter(name, labels);
            _metrics.TryAdd(name, metric);
        }

        return metric as Weltetor.Wildcat.Shared.Metrics.Counters.ICounter;
    }

    public Weltetor.Wildcat.Shared.Metrics.Gauges.IGauge GetGauge(string name, params string[] labels)
    {
        // Same lookup-then-lock sequence as GetCounter, with a gauge as the accepted and created
        // kind.
        if (_metrics.TryGetValue(name, out var metric))
        {
            if (metric is Weltetor.Wildcat.Shared.Metrics.Gauges.IGauge gauge)
            {
                return gauge;
            }

            throw new ArgumentException($"Debug metrics manager contains a metric with name {name} but it is not a gauge");
        }

        lock (_metrics)
        {
            if (_metrics.TryGetValue(name, out metric))
            {
                return metric as Weltetor.Wildcat.Shared.Metrics.Gauges.IGauge;
            }

            metric = new DebugGauge(name, labels);
            _metrics.TryAdd(name, metric);
        }

        return metric as Weltetor.Wildcat.Shared.Metrics.Gauges.IGauge;
    }

    public Weltetor.Wildcat.Shared.Metrics.Histograms.IHistogram GetHistogram(string name, params string[] labels)
    {
        if (_metrics.TryGetValue(name, out var metric))
        {
            if (metric is Weltetor.Wildcat.Shared.Metrics.Histograms.IHistogram histogram)
            {
                return histogram;
            }

            throw new ArgumentException($"Debug metrics manager contains a metric with name {name} but it is not a histogram");
        }

        lock (_metrics)
        {
            if (_metrics.TryGetValue(name, out metric))
            {
                return metric as Weltetor.Wildcat.Shared.Metrics.Histograms.IHistogram;
            }

            // A histogram created here gets null buckets; InitializeHistogram is the only path in
            // this class that passes buckets through.
            metric = new DebugHistogram(name, null, labels);
            _metrics.TryAdd(name, metric);
        }

        return metric as Weltetor.Wildcat.Shared.Metrics.Histograms.IHistogram;
    }

    public IMetric GetMetric(string name)
    {
        // Plain lookup with no creation; an unknown name gives null instead of an exception.
        if (_metrics.TryGetValue(name, out var metric))
        {
            return metric;
        }

        return null;
    }

    [Obsolete]
    public void Increase(string name, double increment = 1, string label = null)
    {
        // The gauge test runs first, so a metric implementing both the gauge and counter
        // interfaces is increased as a gauge.
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Increase(increment, Labels(label));
            return;
        }
        else if (metric is Weltetor.Wildcat.Shared.Metrics.Counters.ICounter counter)
        {
            counter.Increase(increment, Labels(label));
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a metric with label {label}");
    }

    public void Increase(string name, double increment = 1, params string[] labels)
    {
        // Example: Increase("jobs", 2, "a") on a registered counter calls counter.Increase(2,
        // ["a"]); for an unregistered name GetMetric gives null, neither branch matches and it
        // throws.
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Increase(increment, labels);
            return;
        }
        else if (metric is Weltetor.Wildcat.Shared.Metrics.Counters.ICounter counter)
        {
            counter.Increase(increment, labels);
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a metric with label {string.Join(",", labels)}");
    }

    public void InitializeCounter(string name, string description, params string[] labels)
    {
        // TryAdd keeps an existing entry, so initializing a name twice leaves the first metric,
        // whatever its kind; the description is not passed to the debug metric.
        _metrics.TryAdd(name, new DebugCounter(name, labels));
    }

    public void InitializeGauge(string name, string description, params string[] labels)
    {
        _metrics.TryAdd(name, new DebugGauge(name, labels));
    }

    public void InitializeHistogram(string name, string description, double[] buckets, params string[] labels)
    {
        // Unlike GetHistogram, this hands the caller's buckets to the new histogram.
        _metrics.TryAdd(name, new DebugHistogram(name, buckets, labels));
    }

    [Obsolete]
    public void Set(string name, double value, string label = null)
    {
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Set(value, Labels(label));
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a gauge with label {label}");
    }

    public void Set(string name, double value, params string[] labels)
    {
        // Set applies only to gauges; a counter registered under the name throws like a missing
        // name.
        var metric = GetMetric(name);
        if (metric is IGauge gauge)
        {
            gauge.Set(value, labels);
            return;
        }

        throw new ArgumentException($"Debug metrics manager does not contain a gauge with label {string.Join(",", labels)}");
    }

    #endregion Public Methods
}
