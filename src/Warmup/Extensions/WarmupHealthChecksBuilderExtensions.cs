using Weltetor.Wildcat.Shared.Enums;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Weltetor.Wildcat.Shared.Warmup.Extensions;

/// <summary>
/// The check reads WarmupState from the container, so it follows whatever instance AddWildcatWarmup
/// registered.
/// </summary>
public static class WarmupHealthChecksBuilderExtensions
{
    // Fallback when no warmup state is registered: a disabled state, which is
    // ready at once.
    private static readonly WarmupState _unregistered = new(WarmupStatus.Disabled);

    /// <summary>
    /// Registers the warmup gate as a readiness health check: Unhealthy until
    /// warmup completes (or the timeout lapses).
    /// </summary>
    public static IHealthChecksBuilder AddWarmupGate(this IHealthChecksBuilder builder)
    {
        if (builder is null)
        {
            throw new ArgumentNullException(nameof(builder));
        }

        // Failures are reported as Unhealthy, and the "readiness" tag lets liveness probes exclude
        // this check.
        builder.Add(new HealthCheckRegistration(
            "warmup",
            provider => new WarmupReadinessHealthCheck(
                provider.GetService<WarmupState>() ?? _unregistered,
                provider.GetService<WarmupOptions>()),
            HealthStatus.Unhealthy,
            tags: new[] { "readiness" }));

        return builder;
    }
}
