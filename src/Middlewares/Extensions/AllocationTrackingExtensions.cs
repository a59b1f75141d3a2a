using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Middlewares.Extensions;

public static class AllocationTrackingExtensions
{
    // Config section the options bind to ("AllocationTracking": { "Enabled": true, ... }).
    private const string SectionName = "AllocationTracking";

    /// <summary>
    /// Binds the allocation-tracking options from the "AllocationTracking" config section so the
    /// middleware can be enabled/disabled per deployment.
    /// </summary>
    public static IServiceCollection AddAllocationTracking(this IServiceCollection services, IConfiguration configuration)
    {
        // Binding through Configure lets IOptionsMonitor pick up reloaded values on the next
        // request.
        services.Configure<AllocationTrackingOptions>(configuration.GetSection(SectionName));

        return services;
    }

    /// <summary>Same as <see cref="AddAllocationTracking(IServiceCollection, IConfiguration)"/> but configures inline rather than binding the config file.</summary>
    public static IServiceCollection AddAllocationTracking(this IServiceCollection services, Action<AllocationTrackingOptions> configure)
    {
        services.Configure(configure);

        return services;
    }

    /// <summary>
    /// Only the components registered after this call are measured, so its position in the pipeline
    /// sets what the figure covers.
    /// </summary>
    public static IApplicationBuilder UseAllocationTracking(this IApplicationBuilder app)
    {
        return app.UseMiddleware<AllocationTrackingMiddleware>();
    }
}
