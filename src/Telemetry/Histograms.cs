using System.Collections.Generic;
using System.Diagnostics.Metrics;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Shared, low-cardinality millisecond bucket boundaries for latency histograms, used instead
/// of the SDK's default boundaries.
/// </summary>
public static class Histograms
{
    /// <summary>
    /// Boundaries must stay strictly ascending; e.g. a 30 ms sample falls in the bucket above 25
    /// and up to 50.
    /// </summary>
    private static readonly IReadOnlyList<double> _durationBucketsMs = new[]
    {
        5.0, 10.0, 25.0, 50.0, 100.0, 250.0, 500.0, 1000.0, 2500.0, 5000.0, 10000.0
    };

    /// <summary>
    /// The shared, low-cardinality millisecond bucket boundaries for latency histograms.
    /// </summary>
    public static IReadOnlyList<double> DurationBucketsMs => _durationBucketsMs;

    /// <summary>
    /// Creates a millisecond-unit histogram carrying the shared explicit bucket boundaries, for
    /// project-owned instruments registered via WildcatTelemetry.Meter.
    /// </summary>
    public static Histogram<double> Duration(string name, string description = null)
    {
        // Reads Meter at call time, so an instrument created before Initialize stays on the
        // default meter, which Initialize disposes.
        return WildcatTelemetry.Meter.CreateHistogram<double>(
            name,
            unit: "ms",
            description: description,
            tags: null,
            advice: new InstrumentAdvice<double>
            {
                HistogramBucketBoundaries = _durationBucketsMs
            });
    }
}
