using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Cache;

/// <summary>
/// The sample service against the local Redis, under a service name of its own so its keys stay apart;
/// the keys are deleted when the tests are done.
/// </summary>
public sealed class CacheSampleFactory : SampleServiceFactory, IAsyncLifetime
{
    public string ServiceName { get; } = "cache-tests-" + Guid.NewGuid().ToString("N")[..8];

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(config =>
            config.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["ServiceName"] = ServiceName,
                // Generous limits, so a slow first call under load does not send a read to the database.
                ["CacheRedisConnection:CircuitBreaker:HedgeDelayMilliseconds"] = "1000",
                ["CacheRedisConnection:CircuitBreaker:CacheOperationTimeoutMilliseconds"] = "2000",
            }));

    public ICacheDatabase CacheDatabase() => Services.CreateScope().ServiceProvider.GetRequiredService<ICacheDatabase>();

    public Task InitializeAsync() => Task.CompletedTask;

    async Task IAsyncLifetime.DisposeAsync()
    {
        await CacheDatabase().DeleteByPattern("*", false, CancellationToken.None);
        await DisposeAsync();
    }
}
