using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using Autofac;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.Services.Locking;
using Weltetor.Wildcat.Stubs.MongoDbStandIn;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.MongoDb;

/// <summary>
/// The MongoDB stand-in on a free port and the sample service with MongoDB on, pointed at it. The library's
/// migration status is process-wide, so one sample service per test run uses MongoDB: every other sample the
/// tests start has "MongoDb:Enabled" off (set below before any of them starts).
/// </summary>
public sealed class MongoDbStandInFixture : IAsyncLifetime
{
    [ModuleInitializer]
    internal static void MongoDbOffByDefault()
    {
        Environment.SetEnvironmentVariable("MongoDb__Enabled", Environment.GetEnvironmentVariable("MongoDb__Enabled") ?? "false");
    }

    public MongoDbStandInServer Server { get; } = new();
    public WebApplicationFactory<Program> Sample { get; private set; } = null!;
    public HttpClient Client { get; private set; } = null!;
    public RecordingChangeConsumer Changes { get; } = new();
    public IServiceProvider Services => Sample.Services;

    public async Task InitializeAsync()
    {
        Server.Start(0);
        Sample = new Factory(this);
        Client = Sample.CreateClient();
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        await Services.GetRequiredService<IMongoDbManager>().WaitForMigrationsAsync(timeout.Token);
    }

    private sealed class Factory(MongoDbStandInFixture fixture) : SampleServiceFactory(b => b
        .UseSetting("MongoDb:Enabled", "true")
        .UseSetting("MongoDb:ConnectionString", $"mongodb://127.0.0.1:{fixture.Server.Port}/?directConnection=true")
        .UseSetting("Lockmanager:InMemory", "true"))
    {
        protected override IHost CreateHost(IHostBuilder builder)
        {
            builder.ConfigureContainer<ContainerBuilder>(c =>
            {
                c.RegisterInstance(fixture.Changes).As<IMongoDbChangeConsumerService>();
            });
            return base.CreateHost(builder);
        }
    }

    public async Task DisposeAsync()
    {
        await Sample.DisposeAsync();
        Server.Stop();
    }
}

[CollectionDefinition("MongoDb")]
public class MongoDbCollectionDefinition : ICollectionFixture<MongoDbStandInFixture>
{
}

/// <summary>
/// The service's change consumer for the tests: keeps what the watcher hands it.
/// </summary>
public sealed class RecordingChangeConsumer : IMongoDbChangeConsumerService
{
    public ConcurrentQueue<IMongoDbChangeObject> Received { get; } = new();
    public int MaxConsumerTasks => 1;

    public void StartConsumer(ChannelReader<IMongoDbChangeObject> channelReader, CancellationToken cancellationToken)
    {
    }

    public Task Handle(IMongoDbChangeObject mongoDBChangeObject, CancellationToken cancellationToken)
    {
        Received.Enqueue(mongoDBChangeObject);
        return Task.CompletedTask;
    }
}
