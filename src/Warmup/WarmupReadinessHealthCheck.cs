/*
 * Maps the shared WarmupState to a health result through the static Evaluate, which
 * CheckHealthAsync calls with the fail-open flag fixed at construction. Every result, healthy or
 * not, carries a data dictionary holding the status, the start time once known, and one line per
 * recorded step.
 */
using Weltetor.Wildcat.Shared.Enums;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Reports warmup's outcome as a readiness health check. An unfinished or cancelled warmup reads
/// as unhealthy; what a faulted or timed-out warmup reads as is decided by
/// <see cref="WarmupOptions.FailOpen"/>: degraded or unhealthy.
/// </summary>
public sealed class WarmupReadinessHealthCheck : IHealthCheck
{
    public const string Name = "warmup";

    /// <summary>
    /// The tag readiness checks are registered under.
    /// </summary>
    public const string ReadinessTag = "readiness";

    private readonly WarmupState _state;
    private readonly bool _failOpen;

    public WarmupReadinessHealthCheck(WarmupState state, WarmupOptions? options)
    {
        _state = state ?? throw new ArgumentNullException(nameof(state));
        // With no options, a faulted or timed-out warmup reads as degraded.
        _failOpen = options?.FailOpen ?? true;
    }

    public static HealthCheckResult Evaluate(WarmupState state, bool failOpen)
    {
        if (state is null)
            throw new ArgumentNullException(nameof(state));

        var status = state.Status;
        var steps = state.Steps;
        var data = BuildData(status, steps, state);

        switch (status)
        {
            case WarmupStatus.Completed:
                return HealthCheckResult.Healthy($"Warmed up in {DurationMs(state)} ms.", data);

            case WarmupStatus.Disabled:
                return HealthCheckResult.Healthy("Warmup is disabled.", data);

            case WarmupStatus.NotStarted:
                return HealthCheckResult.Unhealthy("Warmup has not started yet.", data: data);

            case WarmupStatus.Running:
                // This counts only the results recorded so far, including disabled and not-reached
                // steps.
                return HealthCheckResult.Unhealthy($"Warming up: {steps.Count} step(s) finished so far.", data: data);

            case WarmupStatus.Cancelled:
                return HealthCheckResult.Unhealthy("Warmup was cancelled because the host is stopping.", data: data);

            // Any status not matched above lands here and is treated as a failure subject to
            // failOpen.
            default:
                // Faulted or TimedOut.
                var description = $"Warmup {status} after {DurationMs(state)} ms: {string.Join(", ", steps)}.";
                return failOpen
                    ? HealthCheckResult.Degraded(description, data: data)
                    : HealthCheckResult.Unhealthy(description, data: data);
        }
    }

    public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(Evaluate(_state, _failOpen));
    }

    private static long DurationMs(WarmupState state)
    {
        // This is 0 until warmup has both started and finished, so an unfinished run shows 0 ms.
        if (state.StartedAt is not { } started || state.FinishedAt is not { } finished)
            return 0;
        return (long)(finished - started).TotalMilliseconds;
    }

    private static IReadOnlyDictionary<string, object> BuildData(
        WarmupStatus status,
        IReadOnlyList<WarmupStepResult> steps,
        WarmupState state)
    {
        var data = new Dictionary<string, object>(StringComparer.Ordinal)
        {
            ["status"] = status.ToString()
        };
        if (state.StartedAt is { } started)
            data["startedAt"] = started.ToString("O");
        foreach (var step in steps)
            data[$"step:{step.Name}"] = $"{step.Duration.TotalMilliseconds:0} ms {step.Outcome}";

        return data;
    }
}
