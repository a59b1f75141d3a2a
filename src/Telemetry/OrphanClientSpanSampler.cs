using System.Diagnostics;
using OpenTelemetry.Trace;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Trace head sampling. <see cref="TelemetryOptions.DropOrphanClientSpans"/>: a client
/// span with no parent context is discarded before export, independent of
/// <see cref="TelemetryOptions.SamplingRatio"/>. All other spans are delegated to the inner sampler.
/// </summary>
public class OrphanClientSpanSampler : Sampler
{
    /// <summary>
    /// Shared instance, since a drop result carries no attributes or state.
    /// </summary>
    private static readonly SamplingResult _drop = new SamplingResult(SamplingDecision.Drop);

    private readonly Sampler _inner;

    public OrphanClientSpanSampler(Sampler inner)
    {
        _inner = inner;
        // A null inner sampler is accepted here, but ShouldSample then throws for any span it
        // delegates.
        Description = "OrphanClientSpanSampler{" + inner?.Description + "}";
    }

    public static bool IsOrphanClientSpan(ActivityContext parentContext, ActivityKind kind)
    {
        // An all-zero trace ID means no parent, whether remote or local.
        return kind == ActivityKind.Client && parentContext.TraceId == default;
    }

    public override SamplingResult ShouldSample(in SamplingParameters samplingParameters)
    {
        // This check runs before the inner sampler, so the ratio never sees orphan client spans.
        if (IsOrphanClientSpan(samplingParameters.ParentContext, samplingParameters.Kind))
        {
            return _drop;
        }

        return _inner.ShouldSample(samplingParameters);
    }
}
