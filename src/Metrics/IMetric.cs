namespace Weltetor.Wildcat.Shared.Metrics;

/// <summary>
/// Base of every metric handed out by <see cref="IMetricsManager" />.
/// </summary>
public interface IMetric
{
}
