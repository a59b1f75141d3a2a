/*
 * Adds a liveness health check that detects stalled Hangfire dequeuing, and maps separate
 * readiness and liveness endpoints split by the "liveness" tag. A singleton stall detector
 * receives the configured options, the system clock and a delegate that reads Hangfire statistics.
 * Each health check instance wraps that one detector. The readiness endpoint runs every check
 * without the tag, and the liveness endpoint runs only the tagged ones.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Constants;
using Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;
using Hangfire;
using Hangfire.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Serilog;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;

public static class HangfireHealthCheckExtensions
{
    public static IHealthChecksBuilder AddHangfireStallCheck(
        this IHealthChecksBuilder builder,
        Action<HangfireStallOptions>? configure = null)
    {
        if (builder == null)
            throw new ArgumentNullException(nameof(builder));

        var options = new HangfireStallOptions();
        // The configure action runs once, here; the singleton factory below captures the same
        // options object.
        configure?.Invoke(options);

        builder.Services.AddSingleton<IHangfireStallDetector>(provider =>
        {
            // Statistics come from JobStorage.Current each time the detector invokes the delegate,
            // so Hangfire storage must be set up by then. The logger is Serilog's ILogger, which
            // is null when none is registered.
            return new HangfireStallDetector(
                options,
                TimeProvider.System,
                () => JobStorage.Current.GetMonitoringApi().GetStatistics(),
                provider.GetService<ILogger>()
            );
        });

        // The "hangfire-dequeue" check carries the liveness tag. Its failure status of Unhealthy
        // applies when the check throws.
        builder.Add(new HealthCheckRegistration(
            "hangfire-dequeue",
            (IServiceProvider provider) =>
            {
                var stallDetector =
                    provider.GetRequiredService<IHangfireStallDetector>();

                return new HangfireStallHealthCheck(stallDetector);
            },
            failureStatus: HealthStatus.Unhealthy,
            tags: ["liveness"]));

        return builder;
    }

    public static IApplicationBuilder UseReadinessHealthChecks(
        this IApplicationBuilder app,
        string path)
    {
        if(app == null)
            throw new ArgumentNullException(nameof(app));
        // Excludes every liveness-tagged check, so the stall check never affects readiness.
        return app.UseHealthChecks(path, new HealthCheckOptions
        {
            Predicate = (HealthCheckRegistration registration) => !registration.Tags.Contains("liveness")
        });
    }

    public static IApplicationBuilder UseLivenessHealthChecks(this IApplicationBuilder app, string path)
    {
        if (app == null)
            throw new ArgumentNullException(nameof(app));
        // Degraded still maps to 200, so only an Unhealthy result makes the liveness endpoint
        // return 503.
        return app.UseHealthChecks(path, new HealthCheckOptions
        {
            Predicate = (HealthCheckRegistration registration) => registration.Tags.Contains("liveness"),
            ResultStatusCodes =
            {
                [HealthStatus.Healthy] = 200,
                [HealthStatus.Degraded] = 200,
                [HealthStatus.Unhealthy] = 503
            }
        });
    }
}
