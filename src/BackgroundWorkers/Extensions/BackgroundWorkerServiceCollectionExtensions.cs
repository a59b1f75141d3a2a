/*
 * Registers Hangfire background processing in dependency injection. This covers the job runners
 * that serve as Hangfire's performer, factory and state changer, Hangfire's global configuration
 * on Redis storage, the server, a dashboard authorization policy and the recurring cleanup of
 * failed jobs. AddHangfireJobWorker and AddHangfireBackgroundJobWorker each pick a runner set and
 * then share ConfigureHangfire. Every runner set registers the same three Hangfire interfaces, so
 * when several sets are added, a single-service resolve returns the last one added.
 * AddBackgroundWorkerJobs reads its options eagerly, while ConfigureHangfire resolves its services
 * only later, when Hangfire's configuration is built.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.BackgroundJobs;
using Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Constants;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.JobRunners;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Services;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Services;
using Hangfire;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;
using Hangfire.Storage;
using Hangfire.Throttling;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;
using Serilog;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;

public static class BackgroundWorkerServiceCollectionExtensions
{
    /// <summary>
    /// Adds Hangfire background worker services to the service collection including job runners, middleware filters, and scoped services.
    /// </summary>
    /// <param name="services">The service collection to add the background worker services to.</param>
    /// <param name="minimumThrottleDelayInSeconds">The minimum throttle delay in seconds for Hangfire. Default is 5.</param>
    /// <returns>The service collection with Hangfire background worker services added.</returns>
    public static IServiceCollection AddHangfireJobWorker<TBaseResponse, TBadRequestResponse, TRequestErrorResponse,
            TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>([NotNull] this IServiceCollection services,
            int minimumThrottleDelayInSeconds = 5)
        where TBaseResponse : class
        where TBadRequestResponse : TBaseResponse
        where TRequestErrorResponse : TBaseResponse
        where TLockedResponse : TBaseResponse
        where TNotFoundResponse : TBaseResponse
        where TGenericNotFoundResponse : TBaseResponse
    {
        if(services == null)
            throw new ArgumentNullException(nameof(services));

        services
            .AddHangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse,
                TNotFoundResponse, TGenericNotFoundResponse>();

        // Shared with AddHangfireBackgroundJobWorker, so both entry points get the same activator,
        // filters, Redis storage and throttling.
        ConfigureHangfire(services, minimumThrottleDelayInSeconds);

        return services;
    }

    public static IServiceCollection AddHangfireBackgroundJobWorker([NotNull] this IServiceCollection services, int minimumThrottleDelayInSeconds = 5)
    {
        if (services == null)
            throw new ArgumentNullException(nameof(services));

        // Registers only the non-generic runner, so none of the response type parameters are
        // needed.
        services.AddHangfireBackgroundJobRunner();


        ConfigureHangfire(services, minimumThrottleDelayInSeconds);
        return services;
    }

    /// <summary>
    /// Adds a Hangfire server to process background jobs with specified options and intervals.
    /// </summary>
    /// <param name="services">The service collection to add the Hangfire server to.</param>
    /// <param name="optionsAction">An action to configure background worker server options.</param>
    /// <param name="heartbeatInterval">Optional heartbeat interval. Default is 15 seconds.</param>
    /// <param name="shutdownTimeout">Optional shutdown timeout. Default is 1 minute.</param>
    /// <param name="stopTimeout">Optional stop timeout. Default is 1 minute.</param>
    /// <param name="serverTimeout">Optional server timeout. Default is 5 minutes.</param>
    /// <param name="schedulePollingInterval">Optional schedule polling interval. Default is Hangfire's default scheduler polling delay.</param>
    /// <returns>The service collection with the Hangfire server added.</returns>
    public static IServiceCollection AddHangfireWorkerServer([NotNull] this IServiceCollection services,
            [NotNull] Action<BackgroundWorkerServerOptions> optionsAction,
            TimeSpan? heartbeatInterval = null,
            TimeSpan? shutdownTimeout = null,
            TimeSpan? stopTimeout = null,
            TimeSpan? serverTimeout = null,
            TimeSpan? schedulePollingInterval = null)
    {
        if(services == null)
            throw new ArgumentNullException(nameof(services));
        if(optionsAction == null)
            throw new ArgumentNullException(nameof(optionsAction));

        // The caller's action runs right away on a fresh object. The lambda below captures that
        // object and copies its values only when Hangfire builds the server options.
        var serverOptions = new BackgroundWorkerServerOptions();
        optionsAction(serverOptions);

        return services
            .AddHangfireServer(options =>
            {
                options.ServerName = serverOptions.ServerName;
                options.Queues = serverOptions.Queues;
                options.WorkerCount = serverOptions.WorkerCount;
                // Each null argument falls back to its default. For example, passing only
                // heartbeatInterval of 30 seconds gives a 30-second heartbeat, one-minute shutdown
                // and stop timeouts and a five-minute server timeout.
                options.HeartbeatInterval = heartbeatInterval ?? TimeSpan.FromSeconds(15);
                options.ShutdownTimeout = shutdownTimeout ?? TimeSpan.FromMinutes(1);
                options.StopTimeout = stopTimeout ?? TimeSpan.FromMinutes(1);
                options.ServerTimeout = serverTimeout ?? TimeSpan.FromMinutes(5);
                // A null value defers to Hangfire's own scheduler polling delay instead of a value
                // fixed here.
                options.SchedulePollingInterval = schedulePollingInterval ?? DelayedJobScheduler.DefaultPollingDelay;
            });
    }

    public static IServiceCollection AddHangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>([NotNull] this IServiceCollection services)
        where TBaseResponse : class
        where TBadRequestResponse : TBaseResponse
        where TRequestErrorResponse : TBaseResponse
        where TLockedResponse : TBaseResponse
        where TNotFoundResponse : TBaseResponse
        where TGenericNotFoundResponse : TBaseResponse
    {

        // Both concrete runners are also registered under their own types, so they can be resolved
        // directly, apart from the interface registrations below.
        services.AddScoped<HangfireBackgroundJobRunner>();
        #region Scoped Services

        services
            .AddScoped<HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();


        #endregion

        #region Middlewares

        // All three Hangfire interfaces map to the same generic type. Each is a separate scoped
        // registration, so resolving two of these interfaces in one scope yields two distinct
        // instances.
        services.AddScoped<IBackgroundJobPerformer, HangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();
        services.AddScoped<IBackgroundJobFactory, HangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();
        services.AddScoped<IBackgroundJobStateChanger, HangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();

        #endregion
        return services;
    }

    public static IServiceCollection AddHangfireApiJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>([NotNull] this IServiceCollection services)
        where TBaseResponse : class
        where TBadRequestResponse : TBaseResponse
        where TRequestErrorResponse : TBaseResponse
        where TLockedResponse : TBaseResponse
        where TNotFoundResponse : TBaseResponse
        where TGenericNotFoundResponse : TBaseResponse
    {
        #region Hangfire Api Job runners
        // Adding these alongside another runner set piles up registrations for the same
        // interfaces; a single-service resolve returns the last one registered.
        services
            .AddScoped<IBackgroundJobPerformer, HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();
        services.AddScoped<IBackgroundJobFactory, HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();
        services.AddScoped<IBackgroundJobStateChanger, HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>>();
        #endregion
        return services;
    }

    public static IServiceCollection AddHangfireBackgroundJobRunner([NotNull] this IServiceCollection services)
    {
        #region Hangfire Job runners
        // Plain counterpart of the generic runner sets, mapping the same three interfaces to
        // HangfireBackgroundJobRunner.
        services.AddScoped<IBackgroundJobPerformer, HangfireBackgroundJobRunner>();
        services.AddScoped<IBackgroundJobFactory, HangfireBackgroundJobRunner>();
        services.AddScoped<IBackgroundJobStateChanger, HangfireBackgroundJobRunner>();
        #endregion
        return services;
    }

    public static IServiceCollection AddBackgroundWorkerDashboardAuthorization(
        this IServiceCollection services)
    {
        // The policy accepts only the Basic scheme, requires the user name to be exactly
        // "Dashboard-User" and requires an authenticated user.
        services.AddAuthorization(options =>
        {
            options.AddPolicy(Policies.BackgroundWorkerDashboardUser, policy =>
            {
                policy
                    .AddAuthenticationSchemes("Basic")
                    .RequireUserName("Dashboard-User")
                    .RequireAuthenticatedUser();
            });
        });

        return services;
    }

    public static IServiceCollection AddBackgroundWorkerJobs(this IServiceCollection services)
    {
        // A temporary provider is built from the registrations made so far just to read these
        // options. Options configured after this call are not visible here, so it must run after
        // DeleteFailedBackgroundJobOptions is bound.
        var deleteFailedBackgroundJobOptions = services.BuildServiceProvider().GetService<IOptions<DeleteFailedBackgroundJobOptions>>();

        // A missing options registration and a null cron expression both fail here at startup,
        // before the job's own constructor check is ever reached.
        if (deleteFailedBackgroundJobOptions?.Value.CronExpression == null)
            throw new ArgumentNullException(nameof(DeleteFailedBackgroundJobOptions));

        // The JobSchedule singleton pairs the job type with its configured cron expression and the
        // Europe/Stockholm time zone id.
        services.AddScoped<DeleteFailedBackgroundJobs>()
            .AddSingleton(new JobSchedule(typeof(DeleteFailedBackgroundJobs), deleteFailedBackgroundJobOptions.Value.CronExpression, "Europe/Stockholm"));

        services.AddHostedService<BackgroundJobHostedService>();

        return services;
    }


    private static void ConfigureHangfire(IServiceCollection services, int minimumThrottleDelayInSeconds)
    {
        // This delegate runs when Hangfire's configuration is resolved from the built provider,
        // not when ConfigureHangfire is called. The services it reads only need to be registered
        // by that time.
        services.AddHangfire((provider, configuration) =>
        {
            var backgroundJobSettings = provider.GetService<IOptions<BackgroundJobSettings>>()?.Value;

            // Expiration falls back through the settings in order. With no settings it is 7 days;
            // with only DeleteSuccessfulOlderThan set to 3 days it is 3 days.
            var expiration = backgroundJobSettings?.BatchJobExpirationTime ?? backgroundJobSettings?.DeleteSuccessfulOlderThan ?? TimeSpan.FromDays(7);

            // Falls back to the static Serilog logger when no logger is registered.
            var logger = provider.GetService<Serilog.ILogger>() ?? Log.Logger;

            var loggerFactory = provider.GetService<ILoggerFactory>();

            var environmentService = provider.GetService<IEnvironmentService>();
            // A missing environment service or missing Redis options stop configuration with
            // ArgumentNullException.
            if (environmentService == null)
                throw new ArgumentNullException(nameof(environmentService));

            var connectionOptions = provider.GetService<IOptions<BackgroundWorkerRedisConnectionOptions>>();
            if (connectionOptions?.Value == null)
                throw new ArgumentNullException(nameof(BackgroundWorkerRedisConnectionOptions));
            // The factory is disposed when this delegate returns, after the connection has been
            // created from it and passed on to the storage setup.
            using var loggerService = new RedisConnectionFactory(logger, environmentService, loggerFactory);

            var connectionFactory = loggerService.CreateConnection(connectionOptions.Value);
            // Redis storage receives the connection's ToString() text as its connection string,
            // together with storage options built from the same connection.
            var connectionString = connectionFactory.ToString();
            var jobStorageOptions = JobStorageService.JobStorageOptions(connectionFactory);


            // Jobs are instantiated from the application provider. Throttled jobs are retried
            // rather than dropped, waiting at least minimumThrottleDelayInSeconds; with the
            // default of 5, that is at least 5 seconds.
            configuration
                .UseActivator(new HangfireJobActivator(provider))
                .UseTypeResolver(LegacyNamespaceTypeResolver.Resolve)
                .SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
                .UseHangfireSerializerSettings()
                .UseSerilogLogProvider()
                .UseFilter(new HangfireJobInterceptorFilter(provider))
                .UseFilterProvider(new HangfireJobFilterProvider())
                .UseBatches(expiration)
                .UseRedisStorage(connectionString, jobStorageOptions)
                .UseThrottling(new HangfireThrottledJobFilterProvider(), ThrottlingAction.RetryJob, TimeSpan.FromSeconds(minimumThrottleDelayInSeconds));
        });
    }
}
