/*
 * Wraps one Prometheus gauge registered through the static Metrics factory. Increase, Decrease and
 * Set each act on the labelled child when label values are given, and on the unlabelled gauge
 * otherwise.
 */
using System.Linq;
using Prometheus;

namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public class BaseGauge : IGauge
{
    public BaseGauge(string name, string desc, params string[] labels)
    {
        // Label names are fixed here. Later calls must pass label values in the same number and
        // order as these names.
        if (labels != null && labels.Length > 0)
            Gauge = Prometheus.Metrics.CreateGauge(name, desc, labels);
        else
            Gauge = Prometheus.Metrics.CreateGauge(name, desc, (GaugeConfiguration?)null);
    }

    protected virtual Prometheus.Gauge Gauge { get; set; }

    public void Increase(double increment = 1, params string[] labels)
    {
        // Unlike BaseCounter, the increment is passed through unchanged, so a negative value
        // lowers the gauge.
        if (labels != null && labels.Any())
            Gauge.WithLabels(labels).Inc(increment);
        else
            Gauge.Inc(increment);
    }

    public void Decrease(double decrement = 1, params string[] labels)
    {
        if (labels != null && labels.Any())
            Gauge.WithLabels(labels).Dec(decrement);
        else
            Gauge.Dec(decrement);
    }

    public void Set(double value, params string[] labels)
    {
        if (labels != null && labels.Any())
            Gauge.WithLabels(labels).Set(value);
        else
            Gauge.Set(value);
    }
}
