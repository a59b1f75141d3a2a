/*
 * Wires distributed rate limiting into both containers. On the service collection, the options are
 * validated at startup, and the metrics, fallback and limiter are registered as singletons. On the
 * Autofac builder, the Redis-backed IRateLimitStore that the limiter takes is registered.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Autofac;
using Prometheus;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.RateLimiting;

public static class DistributedRateLimitRegistration
{
    public static void AddDistributedRateLimiting(
        this IServiceCollection services,
        Action<DistributedRateLimitOptions> configure)
    {
        // ValidateOnStart makes invalid settings fail when the host starts, not when the options
        // are first resolved.
        services.AddOptions<DistributedRateLimitOptions>()
            .Configure(configure)
            .Validate(
                options => options.IsValid(),
                "Distributed rate limiting requires a namespace, named policies and valid bucket/operational settings.")
            .ValidateOnStart();
        // TryAdd keeps any TimeProvider already registered.
        services.TryAddSingleton(TimeProvider.System);
        services.AddSingleton(provider => new RateLimitMetrics(
            Prometheus.Metrics.DefaultRegistry,
            provider.GetRequiredService<IOptions<DistributedRateLimitOptions>>()));
        services.AddSingleton<RateLimitFallback>();
        services.AddSingleton<DistributedRateLimiter>();
    }

    public static void RegisterDistributedRateLimitStore(this ContainerBuilder builder)
    {
        builder.Register(context =>
            {
                // Reuse the existing multiplexer and service-specific namespace so
                // rate-limit buckets are isolated from cache and lock keys.
                var cacheDatabase = (RedisCacheDatabase)context.Resolve<ICacheDatabase>();

                return new RedisRateLimitStore(
                    cacheDatabase.GetDatabase(),
                    cacheDatabase.RootKey);
            })
            .As<IRateLimitStore>()
            .SingleInstance();
    }
}
