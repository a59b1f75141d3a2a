/*
 * Builds and runs the sample web host. Serilog is set up first, and Autofac replaces the default
 * container so that every Add* extension can register into the same ContainerBuilder. The Add*
 * calls fill the services before Build; the Use* and Map* calls after it add middleware and
 * endpoints. Middleware runs in the order it is added, so forwarded headers are applied before
 * observability, rate limiting and authentication see the request.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using SampleService;
using Serilog;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Extensions.Deprecation;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Telemetry.Logging;

// A host service's part: it registers the library's parts through the library's own entry points and runs.
var builder = WebApplication.CreateBuilder(args);

// The logger is built before the container is configured because the container callback below
// registers this same instance as Serilog.ILogger.
Log.Logger = new LoggerConfiguration().Enrich.FromLogContext().Enrich.With(new TraceContextEnricher()).WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj} {Properties}{NewLine}{Exception}").CreateLogger();
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container =>
{
    container.RegisterInstance(Log.Logger).As<Serilog.ILogger>();
    container.RegisterType<EnvironmentService>().As<IEnvironmentService>().SingleInstance();
    // Registered per lifetime scope, so each request scope gets its own correlation-id provider.
    container.RegisterType<XCorrelationIdProvider>().As<IXCorrelationIdProvider>().InstancePerLifetimeScope();
    container.AddSampleMongoDb(builder.Configuration);
    container.AddSampleLocking(builder.Configuration);
});

builder.Services.AddControllers();
builder.Services.AddTrustedForwardedHeaders(builder.Configuration);
builder.AddSampleAuthentication();
builder.AddSampleCache();
builder.AddSampleObservability();
builder.AddSampleCommunication();
builder.AddSamplePrinting();
builder.AddSampleRateLimiting();
builder.AddSampleMessageQueue();
builder.AddSampleAuditLogs();
builder.AddSampleBackgroundJobs();

// Build runs every ConfigureContainer callback queued above, so container registrations must be
// made before this line.
var app = builder.Build();

// Added first so that every middleware after it sees the client address and scheme as this step
// leaves them.
app.UseTrustedForwardedHeaders();
app.UseSampleObservability();
app.UseSampleRateLimiting();
app.UseSampleAuthentication();
app.UseSampleBackgroundJobs();
app.MapControllers();
app.MapDeprecatedEndpointsPage();
app.UseSampleCache();
app.UseSampleCommunication();
app.MapSamplePrinting();
app.UseSampleMongoDb();
app.MapSampleLocking();
app.UseSampleMessageQueue();
app.MapSampleAuditLogs();
// Shows the client address and scheme as the forwarded-headers middleware left them.
app.MapGet("/whoami", (HttpContext context) => new { remoteIp = context.Connection.RemoteIpAddress?.ToString(), scheme = context.Request.Scheme });

app.Run();

public partial class Program
{
}
