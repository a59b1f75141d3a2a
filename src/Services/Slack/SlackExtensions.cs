using Weltetor.Wildcat.Shared.Services.Slack.Webhook;
using Autofac;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Services.Slack;

public static class SlackExtensions
{
    /// <summary>
    /// C# extension block: members inside act as extension methods on IServiceCollection.
    /// </summary>
    extension(IServiceCollection services)
    {
        /// <summary>
        /// Registers the Slack configuration and HTTP client.
        /// </summary>
        /// <param name="configuration">The application configuration (read from the <c>Slack</c> section).</param>
        /// <returns>The service collection.</returns>
        public IServiceCollection AddSlackNotifications(IConfiguration configuration)
        {
            // Options are bound lazily through IOptions, so a missing Slack section yields default
            // values rather than an error.
            services.Configure<SlackOptions>(configuration.GetSection("Slack"));

            // Bound how long pooled connections are reused, so that they are recycled periodically.
            services.AddHttpClient("SlackWebhook")
                .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
                {
                    PooledConnectionLifetime = TimeSpan.FromMinutes(2)
                });

            return services;
        }
    }

    extension(ContainerBuilder builder)
    {
        /// <summary>
        /// Registers the Slack notification service. The HTTP client and options are provided by the
        /// service collection, so only the service is registered here.
        /// </summary>
        /// <returns>The container builder.</returns>
        public ContainerBuilder AddSlackNotifications()
        {
            // Resolves against the named client and options registered on the service collection,
            // so both registrations are needed together.
            builder.RegisterType<SlackWebhookNotificationService>()
                .As<ISlackNotificationService>()
                .InstancePerLifetimeScope();

            return builder;
        }
    }
}
