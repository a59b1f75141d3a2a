using System.Diagnostics.Metrics;
using Prometheus;

namespace Weltetor.Wildcat.Shared.Metrics;

public static class PrometheusExportDefaults
{
    private static readonly HashSet<string> _exportedMeters = new(StringComparer.Ordinal)
    {
        "Npgsql",
        "Microsoft.EntityFrameworkCore",
        "System.Net.Http"
    };

    private static readonly HashSet<string> _exportedEventSources = new(StringComparer.Ordinal)
    {
        "System.Net.NameResolution",
        "System.Net.Sockets"
    };

    public static readonly IReadOnlyList<double> DurationBucketsSeconds =
        new[] { 0.005, 0.010, 0.025, 0.050, 0.100, 0.250, 0.500, 1.0, 2.5, 5.0, 10.0, 30.0 };

    public static void Apply()
    {
        // Exporting is controlled by allowlists. Any source or meter not named here is never
        // exported.
        Prometheus.Metrics.ConfigureEventCounterAdapter(options =>
        {
            // Only the allowlisted event sources are exported. Out of the box the adapter
            // scoops up every EventSource the process emits, including the per-gRPC-call
            // `Grpc.*` sources, which are unbounded in label cardinality.
            options.EventSourceFilterPredicate = IsExportedEventSource;
        });

        // Filters by meter name only, so every instrument on an allowed meter is exported.
        Prometheus.Metrics.ConfigureMeterAdapter(options =>
        {
            options.InstrumentFilterPredicate = IsExportedInstrument;
            // Wildcat meters and millisecond instruments use the millisecond buckets; instruments
            // that follow the seconds convention use DurationBucketsSeconds.
            options.ResolveHistogramBuckets = ResolveHistogramBuckets;
        });
    }

    /// <summary>
    /// Wildcat-authored meters live in a "Wildcat.*" namespace, plus a small
    /// allowlist of standard meters that we deliberately want exported (Npgsql / EF /
    /// HttpClient). Everything else is filtered out entirely.
    /// </summary>
    public static bool IsExportedInstrument(Instrument instrument)
    {
        // An instrument with no meter or an unnamed meter is dropped rather than throwing.
        var meterName = instrument?.Meter?.Name;

        if (string.IsNullOrEmpty(meterName)) return false;

        return IsWildcatMeter(meterName) || _exportedMeters.Contains(meterName);
    }

    public static bool IsExportedEventSource(string eventSourceName)
        => eventSourceName is not null && _exportedEventSources.Contains(eventSourceName);

    /// <summary>
    /// Picks histogram buckets from the instrument's meter and unit hint. Wildcat meters and
    /// instruments in milliseconds get the millisecond buckets, instruments in seconds get
    /// DurationBucketsSeconds, everything else the adapter's defaults.
    /// </summary>
    public static double[]? ResolveHistogramBuckets(Instrument instrument)
    {
        // A null instrument falls back to the adapter's default buckets.
        if (instrument == null) return MeterAdapterOptions.DefaultHistogramBuckets;

        var unit = instrument.Unit;

        // A Wildcat meter gets the millisecond buckets whatever its unit hint, so a Wildcat
        // instrument in "s" still gets millisecond buckets.
        if (IsWildcatMeter(instrument.Meter?.Name) || string.Equals(unit, "ms", StringComparison.Ordinal))
            return Weltetor.Wildcat.Shared.Telemetry.Histograms.DurationBucketsMs.ToArray();

        // The array is copied on every call, so the adapter cannot change the shared list.
        if (string.Equals(unit, "s", StringComparison.Ordinal)) return DurationBucketsSeconds.ToArray();

        return MeterAdapterOptions.DefaultHistogramBuckets;
    }

    /// <summary>
    /// The match is ordinal and case-sensitive, and the trailing dot is required. "Wildcat" or
    /// "wildcat.x" do not match.
    /// </summary>
    private static bool IsWildcatMeter(string? meterName)
        => meterName is not null && meterName.StartsWith("Wildcat.", StringComparison.Ordinal);
}
