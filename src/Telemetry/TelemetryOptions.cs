using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Telemetry;

public class TelemetryOptions
{
    public const string SectionName = "Telemetry";

    public bool Enabled { get; set; }

    public string OtlpEndpoint { get; set; }
    
    /// <summary>
    /// Request root and workload trace sampling; orphan Client spans are dropped separately.
    /// </summary>
    public double SamplingRatio { get; set; } = 1.0d;

    /// <summary>
    /// Configures thresholds for request (HTTP server) trace sampling. Nested under <c>Telemetry:Sampling:Request</c>.
    /// Defaults preserve prior behavior (sample everything).
    /// </summary>
    public TelemetrySamplingOptions Sampling { get; set; } = new TelemetrySamplingOptions();

    /// <summary>
    /// Copied to WildcatTelemetry by Initialize; until then Redis connections are ignored.
    /// </summary>
    public bool Redis { get; set; } = true;

    public bool MongoDb { get; set; } = true;

    public bool MediatR { get; set; } = true;

    /// <summary>
    /// Paths that get no trace of their own. Matched against the path prefix case-insensitively,
    /// so a prefix also covers its sub-paths (e.g. "/hc" also covers "/hc/...").
    /// </summary>
    public IList<string> ExcludedPaths { get; set; } = new List<string>
    {
        "/hc",
        "/healthz",
        "/metrics",
        "/swagger"
    };

    /// <summary>
    /// Drops any client span that has no parent context, i.e. work triggered outside a request.
    /// Enabled by default; disable to fall back to orphan client spans being head-sampled by
    /// <see cref="SamplingRatio"/> like everything else.
    /// </summary>
    public bool DropOrphanClientSpans { get; set; } = true;
}

public class TelemetrySamplingOptions
{
    public RequestSamplingOptions Request { get; set; } = new RequestSamplingOptions();
}
