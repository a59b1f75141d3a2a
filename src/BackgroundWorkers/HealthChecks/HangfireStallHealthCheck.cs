using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

/// <summary>
/// Exposes <see cref="IHangfireStallDetector"/> as a liveness health check.
/// </summary>
public class HangfireStallHealthCheck : IHealthCheck
{
    public const string Name = "hangfire-dequeue";
    public const string LivenessTag = "liveness";

    private readonly IHangfireStallDetector _detector;

    public HangfireStallHealthCheck(IHangfireStallDetector detector)
    {
        _detector = detector ?? throw new ArgumentNullException(nameof(detector));
    }

    public Task<HealthCheckResult> CheckHealthAsync(
        HealthCheckContext context,
        CancellationToken cancellationToken = default)
    {
        var state = _detector.Evaluate();

        // Only Stalled fails liveness; Idle, Progressing and Waiting all count as healthy.
        var result = state.Status switch
        {
            HangfireStallStatus.Stalled =>
                HealthCheckResult.Unhealthy(state.Detail),

            // Storage trouble is reported but is not a liveness failure: it
            // neither indicates a wedged dequeue nor justifies a restart.
            HangfireStallStatus.StorageUnavailable =>
                HealthCheckResult.Degraded(state.Detail),

            _ => HealthCheckResult.Healthy(state.Detail)
        };

        // Evaluation is synchronous, so the cancellation token is not observed.
        return Task.FromResult(result);
    }
}
