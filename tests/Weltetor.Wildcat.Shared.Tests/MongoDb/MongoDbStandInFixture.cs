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
    public TestLockManager Locks { get; } = new();
    public RecordingChangeConsumer Changes { get; } = new();
    public IServiceProvider Services => Sample.Services;

    public async Task InitializeAsync()
    {
        Server.Start(0);
        Sample = new Factory(this).WithWebHostBuilder(b => b
            .UseSetting("MongoDb:Enabled", "true")
            .UseSetting("MongoDb:ConnectionString", $"mongodb://127.0.0.1:{Server.Port}/?directConnection=true"));
        Client = Sample.CreateClient();
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        await Services.GetRequiredService<IMongoDbManager>().WaitForMigrationsAsync(timeout.Token);
    }

    private sealed class Factory(MongoDbStandInFixture fixture) : WebApplicationFactory<Program>
    {
        protected override IHost CreateHost(IHostBuilder builder)
        {
            builder.ConfigureContainer<ContainerBuilder>(c =>
            {
                c.RegisterInstance(fixture.Locks).As<ILockManager>();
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

/// <summary>
/// An in-process lock manager for the syncer's full sync (the lock-manager client comes with its own issue).
/// </summary>
public sealed class TestLockManager : ILockManager
{
    private readonly ConcurrentDictionary<Guid, bool> _held = new();

    public Task<ILock> TryLockAsync(Guid key, CancellationToken cancellationToken) => Task.FromResult<ILock>(new Lock(this, key, _held.TryAdd(key, true)));
    public Task<ILock> TryLockAsync(LockRequest lockRequest, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task<ILock> TryLockAsync(Guid key, string group, CancellationToken cancellationToken) => TryLockAsync(key, cancellationToken);
    public Task<ILock> LockAsync(Guid key, CancellationToken cancellationToken) => TryLockAsync(key, cancellationToken);
    public Task<ILock> LockAsync(LockRequest lockRequest, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task<ILock> LockAsync(Guid key, string group, CancellationToken cancellationToken) => TryLockAsync(key, cancellationToken);
    public Task<ILock> TryLockWithTimeoutAsync(Guid key, TimeSpan timeout, CancellationToken cancellationToken) => TryLockAsync(key, cancellationToken);
    public Task<LockStatus> CheckIsLockedAsync(Guid key, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task<LockStatus> CheckIsLockedAsync(Guid key, string group, CancellationToken cancellationToken) => throw new NotSupportedException();
    public void RegisterLockName(Guid lockId, string name, string reason, [CallerFilePath] string caller = "")
    {
    }

    [Obsolete("Not used")]
    public Task<bool> LockOnContextAsync(Guid lockId, TimeSpan timeout, CancellationToken cancellationToken) => throw new NotSupportedException();
    public void Dispose()
    {
    }

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;

    private sealed class Lock(TestLockManager manager, Guid key, bool successful) : ILock
    {
        public bool Successful => successful;
        public long TimesTaken => 1;
        public Guid LockId => key;
        public string? Reason => null;
        public string? Caller => null;

        public void Dispose()
        {
            if (successful)
            {
                manager._held.TryRemove(key, out _);
            }
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
