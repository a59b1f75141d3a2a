/*
 * Wraps one Prometheus histogram registered through the static Metrics factory. Observe records
 * into the labelled child when label values are given.
 */
using System.Linq;
using Prometheus;

namespace Weltetor.Wildcat.Shared.Metrics.Histograms;

public class BaseHistogram : IHistogram
{
    protected BaseHistogram()
    {
    }

    public BaseHistogram(string name, string desc, double[]? buckets, params string[] labels)
        : this()
    {
        var configuration = new HistogramConfiguration();

        // With null or empty buckets, the configuration keeps the library's default buckets.
        if (buckets != null && buckets.Length > 0) configuration.Buckets = buckets;

        // With no label names, the histogram is unlabelled, and Observe must then be called
        // without label values.
        if (labels != null && labels.Length > 0) configuration.LabelNames = labels;

        Histogram = Prometheus.Metrics.CreateHistogram(name, desc, configuration);
    }

    protected virtual Histogram Histogram { get; set; }

    public void Observe(double value, params string[] labels)
    {
        if (labels != null && labels.Any())
            Histogram.WithLabels(labels).Observe(value);
        else
            Histogram.Observe(value);
    }
}
