namespace Weltetor.Wildcat.Shared.Metrics.Counters;

/// <summary>
/// In-memory counter keyed by the first label value. It keeps the same empty-string default slot as
/// DebugGauge.
/// </summary>
public class DebugCounter : ICounter
{
    private readonly Dictionary<string, double> _counter;
    private readonly string _name;

    /// <summary>
    /// Instantiate this counter.
    /// </summary>
    /// <param name="name">The name of the counter.</param>
    /// <param name="subLabels">The labels that are registered up front with a value of 0.</param>
    public DebugCounter(string name, string[]? subLabels)
    {
        _name = name;
        _counter = new Dictionary<string, double>();
        _counter.Add(string.Empty, 0);

        // Labels given up front read as 0 through the indexer instead of throwing.
        if (subLabels != null)
            foreach (var i in subLabels)
                _counter.TryAdd(i, 0);
    }

    public double Value
    {
        get
        {
            lock (this)
            {
                return _counter[string.Empty];
            }
        }
    }

    public double this[string label]
    {
        get
        {
            lock (this)
            {
                return _counter[label];
            }
        }
    }

    /// <summary>
    /// Increments the metric by a certain amount (default: 1).
    /// </summary>
    /// <param name="increment">The amount by which the counter should be incremented. Default: 1</param>
    [Obsolete]
    public void Increase(double increment = 1, string? label = null)
    {
        label = label ?? string.Empty;
        lock (this)
        {
            if (!_counter.ContainsKey(label)) _counter.Add(label, 0);
            _counter[label] += increment;
        }
    }

    /// <summary>
    /// Unlike BaseCounter, negative increments are applied as given, so this counter can go down.
    /// </summary>
    public void Increase(double increment = 1, params string[] labels)
    {
        // Extra label values beyond the first are dropped.
        var label = labels.Any() ? labels.First() : string.Empty;
        lock (this)
        {
            if (!_counter.ContainsKey(label)) _counter.Add(label, 0);

            _counter[label] += increment;
        }
    }

    public override string ToString()
    {
        return $"COUNTER {_name}: {Value}";
    }
}
