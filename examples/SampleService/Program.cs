using Autofac;
using Autofac.Extensions.DependencyInjection;
using SampleService;
using Serilog;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Extensions.Deprecation;
using Weltetor.Wildcat.Shared.Services;

// A host service's part: it registers the library's parts through the library's own entry points and runs.
var builder = WebApplication.CreateBuilder(args);

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
builder.Host.ConfigureContainer<ContainerBuilder>(container =>
{
    container.RegisterInstance(Log.Logger).As<Serilog.ILogger>();
    container.RegisterType<EnvironmentService>().As<IEnvironmentService>().SingleInstance();
    container.RegisterType<XCorrelationIdProvider>().As<IXCorrelationIdProvider>().InstancePerLifetimeScope();
});

builder.Services.AddControllers();
builder.Services.AddTrustedForwardedHeaders(builder.Configuration);
builder.AddSampleAuthentication();
// builder.AddSampleBackgroundJobs(); // waits on issue 3 (see SampleService.csproj)

var app = builder.Build();

app.UseTrustedForwardedHeaders();
app.UseSampleAuthentication();
// app.UseSampleBackgroundJobs(); // waits on issue 3
app.MapControllers();
app.MapDeprecatedEndpointsPage();
// Shows the client address and scheme as the forwarded-headers middleware left them.
app.MapGet("/whoami", (HttpContext context) => new { remoteIp = context.Connection.RemoteIpAddress?.ToString(), scheme = context.Request.Scheme });

app.Run();

public partial class Program
{
}
