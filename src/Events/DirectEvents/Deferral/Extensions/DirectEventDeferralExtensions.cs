using System;
using System.Diagnostics.CodeAnalysis;
using Weltetor.Wildcat.Shared.Metrics;
using Autofac;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral.Extensions;

/// <summary>
///     Extensions for registering deferred direct event dispatch as a hosted background service.
/// </summary>
public static class DirectEventDeferralExtensions
{
    /// <summary>
    ///     The configuration section name mapped to the <c>WELTETOR_DIRECTEVENTDEFERRAL_*</c> environment variables.
    /// </summary>
    public const string ConfigurationSection = "DirectEventDeferral";

    /// <summary>
    ///     Registers the <see cref="DeferredDirectEventDispatchWorker" /> hosted background service.
    /// </summary>
    /// <param name="services">The services.</param>
    /// <param name="configuration">The configuration, bound to the <c>DirectEventDeferral</c> section.</param>
    /// <returns>
    ///     The services.
    /// </returns>
    public static IServiceCollection AddDirectEventDeferral([NotNull] this IServiceCollection services,
        [NotNull] IConfiguration configuration)
    {
        if (services is null) throw new ArgumentNullException(nameof(services));
        if (configuration is null) throw new ArgumentNullException(nameof(configuration));

        // Binds the options that both the queue and the service read.
        services.Configure<DirectEventDeferralOptions>(configuration.GetSection(ConfigurationSection));

        // The worker needs the queue from RegisterDirectEventDeferral, so both registrations are
        // required.
        services.AddHostedService<DeferredDirectEventDispatchWorker>();

        return services;
    }

    /// <summary>
    ///     Registers the singleton <see cref="DeferredDirectEventQueue" /> and the scoped
    ///     <see cref="DirectEventDeferralService" /> to be used during direct event dispatch in the request process.
    /// </summary>
    /// <param name="builder">The builder.</param>
    /// <returns>
    ///     The builder.
    /// </returns>
    public static ContainerBuilder RegisterDirectEventDeferral([NotNull] this ContainerBuilder builder)
    {
        if (builder is null) throw new ArgumentNullException(nameof(builder));

        // A single instance, so every request scope and the worker share one channel.
        builder.RegisterType<DeferredDirectEventQueue>()
            .AsSelf()
            .SingleInstance();

        // Scoped per request, so the lazy HTTP context it captures belongs to the current request.
        builder.RegisterType<DirectEventDeferralService>()
            .As<IDirectEventDeferralService>()
            .InstancePerLifetimeScope();

        return builder;
    }

    /// <summary>
    ///     Initializes the metrics for direct event deferral.
    /// </summary>
    /// <param name="metricsManager">The metrics manager.</param>
    /// <returns>
    ///     The metrics manager.
    /// </returns>
    public static IMetricsManager InitializeDirectEventDeferralMetrics([NotNull] this IMetricsManager metricsManager)
    {
        if (metricsManager is null) throw new ArgumentNullException(nameof(metricsManager));

        // The names must match the strings the worker and the service look up. A mismatch silently
        // disables that metric.
        metricsManager.InitializeGauge("direct_event_deferred_queue_depth",
            "Number of deferred direct event batches waiting for background dispatch");

        metricsManager.InitializeCounter("direct_event_deferred_batches",
            "Number of direct event batches deferred to background dispatch");

        // Labeled by reason, with the values "capture_failed" and "queue_rejected".
        metricsManager.InitializeCounter("direct_event_deferral_fallbacks",
            "Number of direct event batches dispatched inline instead of deferred",
            "reason");

        // A counter of total milliseconds. Divide by the batch count to get the average lag.
        metricsManager.InitializeCounter("direct_event_deferred_lag_ms",
            "Total milliseconds between enqueue and background dispatch of deferred direct event batches");

        return metricsManager;
    }
}
