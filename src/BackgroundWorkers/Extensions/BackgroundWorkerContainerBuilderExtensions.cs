/*
 * Registers the Hangfire background worker services in an Autofac container and returns the
 * builder for chaining. The worker and its queue are created per lifetime scope, while the metrics
 * manager and the Redis connection factory are single instances.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Metrics;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Metrics;
using Autofac;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;

public static class BackgroundWorkerContainerBuilderExtensions
{
    public static ContainerBuilder RegisterHangfireWorker(this ContainerBuilder builder)
    {
        builder.RegisterType<HangfireWorker>()
            .As<IBackgroundWorker>()
            .InstancePerLifetimeScope();
        builder.RegisterType<HangfireWorkerQueue>()
            .As<IBackgroundWorkerQueue>()
            .InstancePerLifetimeScope();
        builder.RegisterType<HangfireMetricsManager>()
            .As<IHangfireMetricsManager>()
            .SingleInstance();
        // The Hangfire metrics exist before the job runners and the Hangfire metrics manager read them.
        builder.RegisterBuildCallback(context => context.ResolveOptional<IMetricsManager>()?.InitialzieHangfireMetrics());
        
        // The factory is registered only under the BackgroundWorker key, so consumers must look it
        // up by that key (as the dashboard mapping does through IIndex) rather than by the plain
        // interface.
        builder.RegisterType<RedisConnectionFactory>()
            .Keyed<IRedisConnectionFactory>(RedisConnectionType.BackgroundWorker)
            .SingleInstance();

        return builder;
    }
}
