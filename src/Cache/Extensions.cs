/*
 * Provides a cache-key string helper, a reflection helper and the Autofac registration of the
 * cache's services. RegisterCacheServices first registers a Redis connection factory keyed for the
 * cache. It binds the cache options section once and shares that object with the circuit breaker.
 * It then registers the interceptors, the type and matrix services, the database-event and
 * notification handlers, and each concrete key fetcher found by scanning the loaded assemblies. A
 * build callback initializes circuit-breaker metrics and resolves the breaker once the container
 * is built. MediatR response caching and its attached-entity invalidation handler are added only
 * when the flag is set.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Cache.Handlers.BehaviorHandlers.RequestCache;
using Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;
using Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.RequestCache;
using Weltetor.Wildcat.Shared.Cache.Handlers.DomainEventHandlers;
using Weltetor.Wildcat.Shared.Cache.Interceptors;
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Weltetor.Wildcat.Shared.Cache.Resilience.Extensions;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Events;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Services;
using Autofac;
using Castle.DynamicProxy;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Prometheus;
using Serilog;
using Module = Autofac.Module;

namespace Weltetor.Wildcat.Shared.Cache;

public static class Extensions
{
    /// <summary>
    /// Replaces each run of characters other than ASCII letters, digits, underscore and hyphen with
    /// one underscore, so "a b:/c" becomes "a_b_c".
    /// </summary>
    public static string SanitizeCacheKey(this string value)
    {
        return Regex.Replace(value, @"[^0-9a-zA-Z_-]+", "_");
    }

    public static CacheableMethodAttribute? GetCacheableMethodAttribute(this MethodInfo methodInfo)
    {
        // Returns null instead of throwing when the attribute cannot be read, for example when a
        // referenced type fails to load or more than one such attribute is found.
        // CacheMatrixService relies on this when it scans every public method of every loaded
        // type.
        try
        {
            return methodInfo.GetCustomAttribute<CacheableMethodAttribute>();
        }
        catch (TypeLoadException)
        {
            return null;
        }
        catch
        {
            return null;
        }
    }

    internal static ContainerBuilder RegisterCacheServices(this ContainerBuilder builder, bool enableMediatRRequestCaching,
        IConfiguration configuration)
    {
        // Keyed by RedisConnectionType.Cache, so consumers must resolve the factory with that key.
        builder.RegisterType<RedisConnectionFactory>().Keyed<IRedisConnectionFactory>(RedisConnectionType.Cache).SingleInstance();
        // The section is bound once, here at registration time; later configuration changes do not
        // reach this options object or the circuit breaker.
        var cacheOptions = configuration.GetSection(CacheRedisConnectionOptions.SectionName).Get<CacheRedisConnectionOptions>();
        // The same options are handed to the cache database and the interceptors.
        builder.RegisterInstance(Options.Create(cacheOptions!)).As<IOptions<CacheRedisConnectionOptions>>();

        // Adds the build callback that sets up breaker metrics and creates the breaker at startup.
        builder.AddCacheCircuitBreakerMetrics();

        // The metrics manager is optional: when none is registered, ResolveOptional yields null
        // and the breaker is built without metrics.
        builder.Register(componentContext =>
            {
                var metricsManager = componentContext.ResolveOptional<IMetricsManager>();
                metricsManager?.InitializeCacheCircuitBreakerMetrics();
                return new CircuitBreaker(cacheOptions!.CircuitBreaker, metricsManager);
            })
            .SingleInstance();
        // Every IInterceptor in the interceptor assembly gets one instance per lifetime scope.
        builder.RegisterAssemblyTypes(typeof(EntityInterceptor).GetTypeInfo().Assembly)
            .AssignableTo<IInterceptor>()
            .InstancePerLifetimeScope();
        builder.RegisterType<CacheTypeService>().As<ICacheTypeService>().SingleInstance();
        builder.RegisterType<TypeService>().As<ITypeService>().SingleInstance();
        // AutoActivate builds the matrix service, and so runs its full assembly scan, when the
        // container is built rather than on first use.
        builder.RegisterType<CacheMatrixService>().As<ICacheMatrixService>().SingleInstance().AutoActivate();

        // After-save handlers are registered both as the interface and as themselves, with
        // Autofac's default per-dependency lifetime. The attached-entity request-cache handler is
        // excluded here so that it exists only when request caching is enabled.
        builder.RegisterAssemblyTypes(typeof(AfterSaveMasterCacheEventHandler).GetTypeInfo().Assembly)
            .AssignableTo<IAfterSaveChangesEvent>()
            .Where(type => type != typeof(AttachedEntityRequestCacheInvalidateEventHandler))
            .As<IAfterSaveChangesEvent>()
            .AsSelf();

        builder.RegisterAssemblyTypes(typeof(ArchiveCacheDomainEventHandler).GetTypeInfo().Assembly)
            .AsClosedTypesOf(typeof(INotificationHandler<>))
            .InstancePerLifetimeScope();

        // Only assemblies already loaded at registration time are searched. An assembly whose
        // types fail to load contributes no fetchers.
        var cacheKeyFetchers = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(assembly =>
            {
                try
                {
                    return assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException)
                {
                    return [];
                }
            })
            .Where(type => typeof(ICacheKeyFetcher).IsAssignableFrom(type) || typeof(IArchiveCacheKeyFetcher).IsAssignableFrom(type))
            .Where(type => type is { IsClass: true, IsAbstract: false })
            .ToArray();

        // A type implementing both fetcher interfaces is one singleton serving both.
        builder.RegisterTypes(cacheKeyFetchers).AsImplementedInterfaces().SingleInstance();

        if (enableMediatRRequestCaching)
        {
            builder.RegisterGeneric(typeof(HandlerResponseCacheBehavior<,>))
                .As(typeof(IPipelineBehavior<,>))
                .InstancePerLifetimeScope();

            builder.RegisterType<AttachedEntityRequestCacheInvalidateEventHandler>().As<IAfterSaveChangesEvent>()
                .AsSelf()
                .InstancePerLifetimeScope();
        }

        return builder;
    }

    /// <summary>
    /// The callback runs once after the container is built. Without a metrics manager it only logs
    /// an error, if a logger is registered, and returns. Otherwise it initializes the metrics and
    /// resolves the singleton breaker so it exists from startup.
    /// </summary>
    private static void AddCacheCircuitBreakerMetrics(this ContainerBuilder builder)
    {
        builder.RegisterBuildCallback(componentContext =>
        {
            if (!componentContext.IsRegistered<IMetricsManager>())
            {
                if (componentContext.IsRegistered<ILogger>())
                {
                    componentContext.Resolve<ILogger>()
                        .Error("MetricsManager is not registered. Cache circuit breaker metrics will not be initialized.");
                }

                return;
            }

            componentContext.Resolve<IMetricsManager>().InitializeCacheCircuitBreakerMetrics();
            componentContext.Resolve<CircuitBreaker>();
        });
    }
}
