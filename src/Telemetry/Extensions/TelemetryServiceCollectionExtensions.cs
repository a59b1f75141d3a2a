using System.Reflection;
using Weltetor.Wildcat.Shared.Warmup;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using OpenTelemetry.Exporter;
using OpenTelemetry.Instrumentation.AspNetCore;
using OpenTelemetry.Instrumentation.Http;
using OpenTelemetry.Instrumentation.StackExchangeRedis;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

namespace Weltetor.Wildcat.Shared.Telemetry.Extensions;

/// <summary>
/// DI extensions for wiring Wildcat distributed tracing into a .NET host.
/// </summary>
public static class TelemetryServiceCollectionExtensions
{
    /// <summary>
    /// The source name the Npgsql ADO.NET provider registers its client activities under.
    /// </summary>
    private const string NpgsqlActivitySourceName = "Npgsql";

    /// <summary>
    /// The source name the MongoDB .NET driver registers its client activities under.
    /// </summary>
    private const string MongoDbActivitySourceName = "MongoDB.Driver.Core.Extensions.DiagnosticSources";

    /// <summary>
    /// Adds the full Wildcat OpenTelemetry tracing pipeline to the service collection.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="configuration">The application configuration (read from the <c>Telemetry</c> section).</param>
    /// <param name="serviceName">
    /// The logical service name reported as <c>service.name</c> on every span. Typically
    /// <c>typeof(Program).Assembly.GetName().Name</c>.
    /// </param>
    /// <param name="configureTracing">
    /// Optional extra tracer-provider configuration (for example additional activity sources).
    /// </param>
    /// <returns>The service collection.</returns>
    /// <remarks>
    /// When tracing is disabled, this is a no-op: no tracer provider or exporter is registered.
    /// </remarks>
    public static IServiceCollection AddWildcatTelemetry(
        this IServiceCollection services,
        IConfiguration configuration,
        string serviceName,
        Action<TracerProviderBuilder> configureTracing = null)
    {
        if (services == null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        if (string.IsNullOrWhiteSpace(serviceName))
        {
            throw new ArgumentException("A service name is required.", nameof(serviceName));
        }

        TelemetryOptions options = new TelemetryOptions();
        // Binding onto a fresh instance means missing keys keep the TelemetryOptions defaults,
        // including Enabled.
        configuration.GetSection("Telemetry").Bind(options);

        // Returning before Initialize also leaves WildcatTelemetry uninitialised, so code reading
        // its settings sees the disabled state.
        if (!options.Enabled)
        {
            return services;
        }

        // Initialize must run before the tracing builder lambda, which reads
        // WildcatTelemetry.Source.Name and registers Redis through it.
        WildcatTelemetry.Initialize(serviceName, options);

        services.AddSingleton(options);

        // Materialise the configured exclusion paths once for the inbound ASP.NET Core filter.
        string[] excludedPaths = (options.ExcludedPaths ?? new List<string>())
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Select(path => path.Trim())
            .ToArray();

        // Destinations the shared Serilog configuration ships logs to. Spans to those same hosts
        // would otherwise form a self-feeding loop:
        // log event -> Serilog sink -> http.client span -> OTLP export -> log event -> ...
        HashSet<string> logShippingHosts = GetLogShippingHosts(configuration);

        services.AddOpenTelemetry()
            .ConfigureResource(resource => ConfigureResource(resource, serviceName))
            .WithTracing(tracing =>
            {
                tracing
                    .SetSampler(BuildSampler(options))
                    // Inbound HTTP, minus excluded paths and warm-up requests.
                    .AddAspNetCoreInstrumentation(instrumentation =>
                    {
                        // Both checks must pass for a span to be recorded; warm-up requests are
                        // dropped even on paths that are not excluded.
                        instrumentation.Filter = httpContext =>
                            !TelemetryPathFilter.IsExcluded(httpContext.Request.Path, excludedPaths) &&
                            !WarmupRequestMarker.IsWarmupRequest(httpContext.Request);
                        instrumentation.EnrichWithHttpResponse = ServerSpanEnricher.Enrich;
                        instrumentation.RecordException = true;
                    })
                    // Outbound HTTP. `request.RequestUri` is null for relative-address clients,
                    // which would otherwise throw on the dereference.
                    .AddHttpClientInstrumentation(instrumentation =>
                    {
                        // Null requests and relative URIs pass the filter and are traced; only
                        // absolute URIs whose host is a log-shipping host are dropped.
                        instrumentation.FilterHttpRequestMessage = request =>
                            request?.RequestUri == null || !logShippingHosts.Contains(request.RequestUri.Host);
                        instrumentation.RecordException = true;
                    })
                    // Redis commands; the connections are handed to the instrumentation through WildcatTelemetry.
                    .AddRedisInstrumentation()
                    .ConfigureRedisInstrumentation((serviceProvider, instrumentation) =>
                        WildcatTelemetry.RegisterRedisInstrumentation(instrumentation))
                    // Raw Npgsql / MongoDB.Driver client activities.
                    .AddSource(NpgsqlActivitySourceName)
                    .AddSource(MongoDbActivitySourceName)
                    // Spans produced by the Wildcat activity source (MediatR requests, background jobs).
                    .AddSource(WildcatTelemetry.Source.Name);

                // Caller configuration runs after the built-in sources but before the exporter, so
                // it can add sources or processors without replacing the exporter.
                configureTracing?.Invoke(tracing);

                tracing.AddOtlpExporter(exporter =>
                {
                    exporter.Protocol = OtlpExportProtocol.Grpc;

                    if (!string.IsNullOrWhiteSpace(options.OtlpEndpoint))
                    {
                        // Without a configured endpoint the exporter keeps its default endpoint; a
                        // malformed value throws UriFormatException when the exporter is
                        // configured.
                        exporter.Endpoint = new Uri(options.OtlpEndpoint);
                    }
                });
            });

        return services;
    }

    /// <summary>
    /// Builds the trace sampler: a parent-based ratio sampler, optionally wrapped so that
    /// orphan client spans get dropped.
    /// </summary>
    private static Sampler BuildSampler(TelemetryOptions options)
    {
        // ParentBased honours an incoming sampled flag, so the ratio only decides for root spans;
        // for example 0.1 keeps roughly one in ten new traces.
        Sampler sampler = new ParentBasedSampler(new TraceIdRatioBasedSampler(options.SamplingRatio));

        if (options.DropOrphanClientSpans)
        {
            // The orphan filter wraps the parent-based sampler, so it sees every decision before
            // the ratio applies.
            sampler = new OrphanClientSpanSampler(sampler);
        }

        return sampler;
    }

    /// <summary>
    /// Stamps the service resource attributes on every span. The environment comes from the
    /// <c>ASPNETCORE_ENVIRONMENT</c> variable, lower-cased, and is reported as
    /// <c>deployment.environment</c>.
    /// </summary>
    /// <param name="resource">The resource builder (configured via <c>ConfigureResource</c>).</param>
    /// <param name="serviceName">The logical service name reported as <c>service.name</c>.</param>
    private static void ConfigureResource(ResourceBuilder resource, string serviceName)
    {
        string version = Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString();

        // The machine name is passed as the instance id, so instances on the same host share one
        // id.
        resource.AddService(serviceName, serviceVersion: version, autoGenerateServiceInstanceId: true, serviceInstanceId: Environment.MachineName);

        string environmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");

        if (!string.IsNullOrWhiteSpace(environmentName))
        {
            // Lower-casing keeps "Production" and "production" as one attribute value.
            resource.AddAttributes(new[] { new KeyValuePair<string, object>("deployment.environment", environmentName.ToLowerInvariant()) });
        }
    }

    /// <summary>
    /// Collects the hosts the shared Serilog configuration ships logs to, from every configured
    /// Serilog sink's <c>nodeUris</c> argument (which may list several comma-separated nodes).
    /// Keeping outbound HTTP spans to these hosts out of the trace stream breaks the
    /// log -> sink -> HTTP -> OTLP export -> log feedback loop.
    /// </summary>
    /// <param name="configuration">The application configuration.</param>
    /// <returns>The case-insensitive set of log-shipping destination hosts (possibly empty).</returns>
    private static HashSet<string> GetLogShippingHosts(IConfiguration configuration)
    {
        HashSet<string> hosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Scan any configured Serilog sink's `nodeUris` argument, so that any future or duplicated
        // sink is covered without enumerating sink names.
        foreach (IConfigurationSection sink in configuration.GetSection("Serilog:WriteTo").GetChildren())
        {
            string nodeUris = sink.GetSection("Args:nodeUris").Value;

            if (string.IsNullOrWhiteSpace(nodeUris))
            {
                continue;
            }

            foreach (string entry in nodeUris.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (Uri.TryCreate(entry, UriKind.Absolute, out Uri uri))
                {
                    // Only the host is kept, so every port and path on that host is excluded from
                    // outbound tracing.
                    hosts.Add(uri.Host);
                }
            }
        }

        return hosts;
    }
}
