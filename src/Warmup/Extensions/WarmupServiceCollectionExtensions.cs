using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Warmup.Steps;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Weltetor.Wildcat.Shared.Warmup.Extensions;

/// <summary>
/// Every registration uses TryAdd, so an instance the application registered earlier takes
/// precedence.
/// </summary>
public static class WarmupServiceCollectionExtensions
{
    /// <summary>
    /// Registers the warmup infrastructure. Registration is unconditional so
    /// the readiness contract holds; the enabled switch is bound from
    /// configuration.
    /// </summary>
    public static IServiceCollection AddWildcatWarmup(this IServiceCollection services, IConfiguration configuration)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        if (configuration is null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        // Options are bound once, at registration time; configuration changes after startup do not
        // toggle warmup.
        var options = new WarmupOptions();
        configuration.GetSection("Warmup").Bind(options);
        // The same bound instance is shared by the hosted service and the health check.
        services.TryAddSingleton(options);

        // The probe handler is registered unconditionally, even when warmup is
        // disabled.
        services.TryAddTransient<IRequestHandler<WarmupProbeRequest, WarmupProbeResponse>, WarmupProbeRequestHandler>();

        // When disabled, no hosted service is added, so IWarmupStep registrations are never run.
        if (!options.Enabled)
        {
            // A disabled state is already complete, so a service without a
            // real pipeline is ready immediately.
            services.TryAddSingleton(new WarmupState(WarmupStatus.Disabled));
            return services;
        }

        // Service-specific steps are further AddSingleton<IWarmupStep, ...>()
        // registrations made by the application, before or after these.
        services.TryAddSingleton(new WarmupState(WarmupStatus.NotStarted));
        // Steps are resolved when the hosted service is built, so they must be registered before
        // the container is built; their order is registration order.
        services.AddHostedService(provider => new WarmupHostedService(
            provider.GetRequiredService<WarmupOptions>(),
            provider.GetRequiredService<WarmupState>(),
            provider.GetRequiredService<IServiceScopeFactory>(),
            provider.GetServices<IWarmupStep>(),
            TimeProvider.System,
            provider.GetService<Serilog.ILogger>()));
        return services;
    }

    /// <summary>
    /// Adds a warmup step to an application-wired pipeline, yielding to an
    /// equally-typed step the application registered itself.
    /// </summary>
    public static IServiceCollection AddWarmupStep<TStep>(this IServiceCollection services)
        where TStep : class, IWarmupStep
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        // TryAddEnumerable skips a second registration with the same implementation type, so
        // calling this twice for one step adds it only once.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IWarmupStep, TStep>());
        return services;
    }
}
