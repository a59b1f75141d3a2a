namespace Weltetor.Wildcat.Shared.Metrics.Histograms;

/// <summary>
/// In-memory histogram that keeps only a running sum and count. Buckets and labels are accepted but
/// never used.
/// </summary>
public class DebugHistogram : IHistogram
{
    private readonly string _name;

    /// <summary>
    /// Instantiate this histogram.
    /// </summary>
    /// <param name="name">The name of the histogram.</param>
    /// <param name="buckets">The upper ranges of the buckets in the histogram.</param>
    /// <param name="labels">The names of the labels for this histogram. Note that 'le' is a reserved label name.</param>
    public DebugHistogram(string name, double[] buckets, string[] labels)
    {
        _name = name;
    }

    public double Sum { get; private set; }
    public long Count { get; private set; }

    /// <summary>
    /// Returns 0 when nothing has been observed, so there is no division by zero. For example,
    /// observations 2 and 4 give Sum 6, Count 2, Average 3.
    /// </summary>
    public double Average
    {
        get
        {
            lock (this)
            {
                return Count == 0 ? 0 : Sum / Count;
            }
        }
    }

    public void Observe(double value, params string[] labels)
    {
        lock (this)
        {
            Sum += value;
            Count += 1;
        }
    }

    /// <summary>
    /// Reads Sum and Count without the lock, so the two may come from different moments.
    /// </summary>
    public override string ToString()
    {
        return $"HISTOGRAM {_name}: sum={Sum}, count={Count}";
    }
}
