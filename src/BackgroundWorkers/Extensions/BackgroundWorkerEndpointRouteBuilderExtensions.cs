/*
 * Maps the Hangfire dashboard at a route, backed by a Redis storage built from the
 * background-worker connection factory and its configured options. The dashboard's own
 * authorization filter list is empty, so access is governed by the ASP.NET Core policy attached to
 * the endpoint. Read-only mode comes from the caller's flag.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Services;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Autofac.Features.Indexed;
using Hangfire;
using Hangfire.Annotations;
using Hangfire.Dashboard;
using Hangfire.Pro.Redis;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;

public static class BackgroundWorkerEndpointRouteBuilderExtensions
{
    public static IEndpointRouteBuilder MapBackgroundWorkerDashboard(
        [NotNull] this IEndpointRouteBuilder endpoints,
        [NotNull] string pattern,
        [NotNull] IServiceProvider serviceProvider,
        bool isReadOnly = true
    )
    {
        // Requires the keyed factory that RegisterHangfireWorker adds; the indexer selects it by
        // RedisConnectionType.BackgroundWorker.
        var connectionFactory = serviceProvider.GetService<IIndex<RedisConnectionType, IRedisConnectionFactory>>()
            [RedisConnectionType.BackgroundWorker];
        var redisOptions = serviceProvider.GetService<IOptions<BackgroundWorkerRedisConnectionOptions>>();

        // A new connection is created on each call to this method. Its ToString() text is passed
        // as the storage's connection string, and the connection itself goes to
        // JobStorageService.JobStorageOptions to build the storage options.
        var redis = connectionFactory.CreateConnection(redisOptions.Value);
        // IsReadOnlyFunc ignores the dashboard context, so the flag applies to every request
        // alike.
        endpoints.MapHangfireDashboard(pattern,
                new DashboardOptions
                {
                    Authorization = new List<IDashboardAuthorizationFilter>(),
                    IsReadOnlyFunc = _ => isReadOnly
                },
                new RedisStorage(redis.ToString(), JobStorageService.JobStorageOptions(redis))
            )
            .RequireAuthorization("backgroundworkerdashboarduser");
        
        return endpoints;
    }
}
