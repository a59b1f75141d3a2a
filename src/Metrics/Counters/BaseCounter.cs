/*
 * Wraps one Prometheus counter registered through the static Metrics factory. Increase forwards to
 * the labelled child when label values are given.
 */
using System.Linq;
using Prometheus;

namespace Weltetor.Wildcat.Shared.Metrics.Counters;

public class BaseCounter : ICounter
{
    /// <summary>
    /// Leaves Counter unset, for subclasses that supply their own Counter.
    /// </summary>
    protected BaseCounter()
    {
    }

    public BaseCounter(string name, string desc, params string[] labels)
        : this()
    {
        if (labels != null && labels.Length > 0)
            Counter = Prometheus.Metrics.CreateCounter(name, desc, labels);
        else
            Counter = Prometheus.Metrics.CreateCounter(name, desc, (CounterConfiguration?)null);
    }

    protected virtual Prometheus.Counter Counter { get; set; }

    public void Increase(double increment = 1, params string[] labels)
    {
        // Math.Abs makes a negative increment count upward, so Increase(-3) adds 3.
        if (labels != null && labels.Any())
            Counter.WithLabels(labels).Inc(Math.Abs(increment));
        else
            Counter.Inc(Math.Abs(increment));
    }
}
