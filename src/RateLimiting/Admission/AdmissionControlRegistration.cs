/*
 * Registers admission options, the distributed rate limiter, partition resolver, override store
 * and its refresher, and the rejection log. It also adds the middleware to the pipeline. The one
 * AdmissionControl section is bound into both the admission options and the rate limit options.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public static class AdmissionControlRegistration
{
    public const string SectionName = "AdmissionControl";

    public static IServiceCollection AddAdmissionControl(this IServiceCollection services, IConfiguration configuration, string defaultNamespace)
    {
        var section = configuration.GetSection(SectionName);

        services.AddOptions<AdmissionControlOptions>()
            .Bind(section)
            .PostConfigure(options => options.PosVersion ??= configuration.GetValue<Version?>("RateLimiting:PosVersion"))
            .Validate(options => options.IsValid(), "Admission control requires valid internal networks and refresh/log settings.")
            .ValidateOnStart();

        services.AddDistributedRateLimiting(options =>
        {
            // Defaults are seeded before binding so configured policies are applied over them;
            // Namespace falls back to the caller's default.
            AdmissionPolicies.AddDefaults(options.Policies);
            section.Bind(options);
            options.Namespace ??= defaultNamespace;
        });

        // TryAdd keeps any resolver registered earlier.
        services.TryAddSingleton<IAdmissionPartitionResolver, DefaultAdmissionPartitionResolver>();
        services.AddSingleton<RateLimitOverrideStore>();
        services.AddHostedService<RateLimitOverrideRefresher>();
        services.AddSingleton<AdmissionRejectionLog>();

        return services;
    }

    public static IApplicationBuilder UseAdmissionControl(this IApplicationBuilder app) =>
        app.UseMiddleware<AdmissionControlMiddleware>();
}
