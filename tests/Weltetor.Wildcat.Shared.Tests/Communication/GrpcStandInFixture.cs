/*
 * The GrpcStandInHost app is started in-process on a free port once per test class. The fixture
 * exposes its URL and the SeenCalls log of incoming calls. The static helpers build client options
 * aimed at any URL, a logger and a correlation id provider, so FailingServer tests can use them
 * too.
 */
using GrpcStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Weltetor.Wildcat.Shared.Communication;
using Weltetor.Wildcat.Shared.Services;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Communication;

/// <summary>Runs the gRPC stand-in in-process on a free port for the client tests.</summary>
public sealed class GrpcStandInFixture : IAsyncLifetime
{
    private WebApplication _app = null!;

    public string Url { get; private set; } = null!;

    /// <summary>
    /// This is resolved from the app's services on each access, so it is only usable after
    /// InitializeAsync has built the app.
    /// </summary>
    public SeenCalls Seen => _app.Services.GetRequiredService<SeenCalls>();

    public async Task InitializeAsync()
    {
        _app = GrpcStandInHost.Build(0);
        await _app.StartAsync();
        // Read after start so the URL carries the port actually bound.
        Url = _app.Urls.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    /// <summary>
    /// All clients get the same user name and password, and ClientTests uses that to tell its own
    /// calls from the sample's. timeOut defaults to 10 unless a test overrides it.
    /// </summary>
    public static IOptions<T> Options<T>(string url, double timeOut = 10) where T : BaseClientOptions, new()
        => Microsoft.Extensions.Options.Options.Create(new T { Host = url, UserName = "user", Password = "secret", TimeOut = timeOut });

    /// <summary>
    /// No sinks are configured, so log events go nowhere.
    /// </summary>
    public static Serilog.ILogger Logger { get; } = new Serilog.LoggerConfiguration().CreateLogger();

    /// <summary>
    /// The provider already holds the given id, so a client passed this provider sends that id with
    /// its calls.
    /// </summary>
    public static IXCorrelationIdProvider Correlation(Guid id)
    {
        var provider = new XCorrelationIdProvider();
        provider.SetCorrelationId(id);
        return provider;
    }
}
