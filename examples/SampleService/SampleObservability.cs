/*
 * Sets up the host's metrics, tracing, warm-up, health checks, correlation ids and MediatR
 * pipeline, then orders the request middleware and maps a sample lookup. AddSampleObservability
 * runs on the builder before the app is built, and UseSampleObservability runs on the built app. A
 * lookup travels through MediatR, where the added open behavior wraps the handler. An empty id
 * makes the handler throw NotFoundException, and SampleHandledExceptionMapper turns that into an
 * unsuccessful SampleLookupResponse instead of an error.
 */
using Autofac;
using CorrelationId;
using CorrelationId.Abstractions;
using CorrelationId.DependencyInjection;
using MediatR;
using Prometheus;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;
using Weltetor.Wildcat.Shared.Cache.Services.ContextCache;
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Logging.Extensions;
using Weltetor.Wildcat.Shared.Mediator;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Middlewares.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Telemetry.Extensions;
using Weltetor.Wildcat.Shared.Threading;
using Weltetor.Wildcat.Shared.Warmup.Extensions;
using Weltetor.Wildcat.Shared.Warmup.Steps;

namespace SampleService;

/// <summary>
/// The host's part for metrics, tracing, warm-up, health endpoints and the middleware set.
/// </summary>
public static class SampleObservability
{
    public static void AddSampleObservability(this WebApplicationBuilder builder)
    {
        var configuration = builder.Configuration;
        var services = builder.Services;

        // The per-core minimum comes from ThreadPool:MinThreadsPerProcessorCore and falls back to
        // 2 when the key is absent.
        ThreadPoolMinThreads.SetFromProcessorCount(Serilog.Log.Logger, configuration.GetValue("ThreadPool:MinThreadsPerProcessorCore", 2));
        PrometheusExportDefaults.Apply();

        services.AddWildcatTelemetry(configuration, configuration["ServiceName"] ?? "sample-service");
        services.AddWildcatWarmup(configuration);
        services.AddWarmupStep<MediatorPipelineWarmupStep>();
        services.AddWarmupStep<RedisCacheWarmupStep>();
        services.AddHealthChecks().AddWarmupGate();
        services.AddHealthCheckErrorLogDemotion();

        services.AddDefaultCorrelationId();
        services.AddHttpContextAccessor();
        services.Configure<LoggingOptions>(configuration.GetSection("LoggingOptions"));
        services.AddAllocationTracking(configuration);
        // Handlers are found in this assembly, and the open behavior is added for every request
        // and response pair, so each mediated request passes through it.
        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssemblyContaining<SampleLookupRequest>();
            cfg.AddOpenBehavior(typeof(ConvertHandledExceptionsToBaseResponseBehavior<,>));
        });
        services.AddSingleton<IHandledExceptionMapper, SampleHandledExceptionMapper>();

        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            container.RegisterType<MetricsManager>().As<IMetricsManager>().SingleInstance();
            // One ContextCache per lifetime scope, so each request scope gets its own instead of
            // sharing one across requests.
            container.RegisterType<ContextCache>().As<IContextCache>().InstancePerLifetimeScope();
            container.AddWildcatTelemetryBehavior();
        });
    }

    public static void UseSampleObservability(this WebApplication app)
    {
        // Must precede the middleware below, which reads the correlation context this one sets.
        app.UseCorrelationId();
        // The request's correlation id goes on with the library's outgoing calls through the scoped provider.
        app.Use((context, next) =>
        {
            // Only ids that parse as a Guid are handed on; a missing context or a non-Guid id
            // leaves the provider unset for this request.
            if (Guid.TryParse(context.RequestServices.GetRequiredService<ICorrelationContextAccessor>().CorrelationContext?.CorrelationId, out var correlationId))
            {
                context.RequestServices.GetRequiredService<IXCorrelationIdProvider>().SetCorrelationId(correlationId);
            }

            return next(context);
        });
        app.UseHttpMetricsExcludingConnectionLifetime();
        app.UseAddHeadersMiddleware();
        app.UseExcludeLogging();
        // Health endpoints sit before routing, monitoring and exception handling, so those later
        // steps only see requests these two did not answer.
        app.UseLivenessHealthChecks("/hc/live");
        app.UseReadinessHealthChecks("/hc/ready");
        app.UseRouting();
        app.UseSerilogEnrichmentLogging();
        // The rewind sits outside the monitoring so the response body can be read for the log, and
        // the exception handler inside it so failed requests are logged with their answer.
        app.UseResponseRewindMiddleware();
        app.UseRequestMonitoring();
        app.UseExceptions();
        app.UseDisposeRequestServicesMiddleware();
        app.UseAllocationTracking();

        app.MapMetrics();
        // Example: with Guid.Empty as the id, the handler throws and the mapper answers Success
        // false, Message "Order not found"; any other id answers Success true, Message "Order
        // {id}".
        app.MapGet("/lookup/{id:guid}", (Guid id, IMediator mediator, CancellationToken cancellationToken) =>
            mediator.Send(new SampleLookupRequest(id), cancellationToken));
    }
}

/// <summary>
/// Looks an order up; an empty id is not found.
/// </summary>
public record SampleLookupRequest(Guid Id) : IRequest<SampleLookupResponse>;

public record SampleLookupResponse(bool Success, string Message);

public class SampleLookupHandler : IRequestHandler<SampleLookupRequest, SampleLookupResponse>
{
    public Task<SampleLookupResponse> Handle(SampleLookupRequest request, CancellationToken cancellationToken)
    {
        // Guid.Empty is the only id treated as missing; the exception is left for the pipeline
        // behavior and mapper to turn into a response.
        if (request.Id == Guid.Empty)
            throw new NotFoundException("Order not found");

        return Task.FromResult(new SampleLookupResponse(true, $"Order {request.Id}"));
    }
}

/// <summary>
/// Answers a not-found lookup with an unsuccessful response instead of an error.
/// </summary>
public class SampleHandledExceptionMapper : IHandledExceptionMapper
{
    public bool TryMap(Exception ex, Type mediatedResponseType, out object response)
    {
        // The out value must be assigned on every path, so it starts null and stays null whenever
        // false is returned.
        response = null!;
        // Both conditions must hold: any other exception, or a NotFoundException from a request
        // whose response type is not SampleLookupResponse, is not mapped.
        if (ex is not NotFoundException || mediatedResponseType != typeof(SampleLookupResponse))
            return false;

        response = new SampleLookupResponse(false, ex.Message);
        return true;
    }
}
