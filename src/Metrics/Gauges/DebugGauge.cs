/*
 * Keeps gauge values in memory in a dictionary keyed by label. The empty-string key holds the
 * unlabelled value that Value and ToString report. Every read and write locks on the instance.
 * Only the first label value passed is used as the key.
 */
namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public class DebugGauge : IGauge
{
    private readonly Dictionary<string, double> _gauge;
    private readonly string _name;

    /// <summary>
    /// Instantiate this gauge.
    /// </summary>
    /// <param name="name">The name of the gauge.</param>
    /// <param name="subLabels">The labels that are registered up front with a value of 0.</param>
    public DebugGauge(string name, string[]? subLabels)
    {
        _name = name;
        _gauge = new Dictionary<string, double>();
        // Seeding the empty key lets Value return 0 before any update instead of throwing.
        _gauge.Add(string.Empty, 0);

        // TryAdd skips duplicate sub-labels instead of throwing.
        if (subLabels != null)
            foreach (var i in subLabels)
                _gauge.TryAdd(i, 0);
    }

    public double Value
    {
        get
        {
            lock (this)
            {
                return _gauge[string.Empty];
            }
        }
    }

    public double this[string label]
    {
        get
        {
            lock (this)
            {
                // An unknown label throws KeyNotFoundException here, while the update methods add
                // labels on first use.
                return _gauge[label];
            }
        }
    }

    [Obsolete]
    public void Increase(double increment = 1, string? label = null)
    {
        label = label ?? string.Empty;
        lock (this)
        {
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] += increment;
        }
    }

    public void Increase(double increment = 1, params string[] labels)
    {
        // Only the first label value is used, so Increase(2, "a", "b") adds 2 to "a" and ignores
        // "b".
        var label = labels.Any() ? labels.First() : string.Empty;
        lock (this)
        {
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] += increment;
        }
    }

    [Obsolete]
    public void Decrease(double decrement = 1, string? label = null)
    {
        label = label ?? string.Empty;
        lock (this)
        {
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] -= decrement;
        }
    }

    public void Decrease(double decrement = 1, params string[] labels)
    {
        var label = labels.Any() ? labels.First() : string.Empty;
        lock (this)
        {
            // A label seen for the first time starts at 0, so decreasing it produces a negative
            // value.
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] -= decrement;
        }
    }

    [Obsolete]
    public void Set(double value, string? label = null)
    {
        label = label ?? string.Empty;
        lock (this)
        {
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] = value;
        }
    }

    public void Set(double value, params string[] labels)
    {
        var label = labels.Any() ? labels.First() : string.Empty;
        lock (this)
        {
            // Set first ensures the key exists and then overwrites its value.
            if (!_gauge.ContainsKey(label)) _gauge.Add(label, 0);

            _gauge[label] = value;
        }
    }

    public override string ToString()
    {
        return $"GAUGE {_name}: {Value}";
    }
}
