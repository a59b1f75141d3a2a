using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

// Every host of the sample service configures Hangfire, whose configuration is process-wide: the test classes
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weltetor.Wildcat.Shared.Tests;

/// <summary>
/// The sample service in-process. It is stopped through its lifetime, so only the program's own Run stops and
/// disposes the host: disposing a WebApplicationFactory of a minimal-hosting program stops the host twice at once
/// (dotnet/aspnetcore#40271), and the second stop reaches hosted services already disposed.
/// </summary>
public class SampleServiceFactory : WebApplicationFactory<Program>
{
    private readonly Action<IWebHostBuilder>? _configure;

    public SampleServiceFactory()
    {
    }

    internal SampleServiceFactory(Action<IWebHostBuilder>? configure) => _configure = configure;

    protected override void ConfigureWebHost(IWebHostBuilder builder) => _configure?.Invoke(builder);

    public override async ValueTask DisposeAsync()
    {
        var lifetime = Services.GetRequiredService<IHostApplicationLifetime>();
        var stopped = new TaskCompletionSource();
        lifetime.ApplicationStopped.Register(() => stopped.TrySetResult());
        lifetime.StopApplication();
        await stopped.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }
}
