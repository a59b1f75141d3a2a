/*
 * Runs the TCP lock manager against an in-process LockManagerServer on a loopback port chosen at
 * start, which IAsyncLifetime starts and tears down around each test. Connect builds a
 * TcpConnectionManager, treated as one application signed in to the server, and Manager wraps a
 * pool in a TcpLockManager; several managers may share one pool. The tests cover exclusion across
 * applications and across managers of one application, timed waits, re-entry counting, and release
 * when managers or connections go away. They also cover reconnecting after a server restart and
 * how error replies and a refused sign-in surface.
 */
using System.Diagnostics;
using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting.Internal;
using Serilog;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Stubs.LockManagerServer;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Locking;

/// <summary>
/// The TCP lock manager's rules against the stand-in server. Each TcpConnectionManager is one application to the server.
/// </summary>
public sealed class TcpLockManagerTests : IAsyncLifetime
{
    /// <summary>
    /// A logger with no sinks, shared by every pool and manager, so their log output goes nowhere.
    /// </summary>
    private static readonly ILogger Logger = new LoggerConfiguration().CreateLogger();
    /// <summary>
    /// Port 0 lets the operating system pick a free port; Connect reads the chosen one back from
    /// Port after Start.
    /// </summary>
    private readonly LockManagerServer _server = new(IPAddress.Loopback, 0, "user", "secret");
    /// <summary>
    /// Pools to dispose at teardown, both those made by Connect and the one the restart test builds
    /// by hand.
    /// </summary>
    private readonly List<IDisposable> _owned = new();

    public Task InitializeAsync()
    {
        _server.Start();
        return Task.CompletedTask;
    }

    public async Task DisposeAsync()
    {
        // Pools are disposed first so their connections close while the server still runs; the
        // server goes last.
        _owned.ForEach(o => o.Dispose());
        await _server.DisposeAsync();
    }

    /// <summary>
    /// The password must match the one the server was built with for sign-in to succeed. With wait
    /// false the caller gets the pool back before any connection is up, which the refused sign-in
    /// test needs.
    /// </summary>
    private async Task<TcpConnectionManager> Connect(string password = "secret", bool wait = true)
    {
        var connections = new TcpConnectionManager(new LockmanagerSettings("127.0.0.1", "user", password, _server.Port, 1, 1), Logger);
        _owned.Add(connections);
        if (wait)
            await connections.WaitForConnection(true, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
        return connections;
    }

    private static TcpLockManager Manager(TcpConnectionManager connections)
    {
        // An in-memory configuration supplies ServiceGroupName for the EnvironmentService the
        // manager is built with.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["ServiceGroupName"] = "tests" }).Build();
        var environment = new EnvironmentService(new HostingEnvironment { ApplicationName = "tests", EnvironmentName = "Test" }, configuration);
        return new TcpLockManager(connections, new XCorrelationIdProvider(), environment, Logger);
    }

    [Fact]
    public async Task A_held_lock_is_refused_to_other_applications_and_to_other_managers_of_the_same_application()
    {
        var appA = await Connect();
        var appB = await Connect();
        await using var holder = Manager(appA);
        // sameApp shares appA's pool with holder, so the server sees one application. Its try is
        // still refused, which shows exclusion also holds between managers of the same
        // application.
        await using var sameApp = Manager(appA);
        await using var otherApp = Manager(appB);
        var id = Guid.NewGuid();
        // Registering a name and reason for the id is what lets CheckIsLockedAsync on the other
        // application report the reason "paying" below.
        holder.RegisterLockName(id, "order", "paying");

        await using (var held = await holder.TryLockAsync(id, CancellationToken.None))
        {
            Assert.True(held.Successful);
            Assert.False((await sameApp.TryLockAsync(id, CancellationToken.None)).Successful);
            Assert.False((await otherApp.TryLockAsync(id, CancellationToken.None)).Successful);
            var status = await otherApp.CheckIsLockedAsync(id, CancellationToken.None);
            Assert.True(status.IsLocked);
            Assert.Equal("paying", status.Reason);
            // Locks are keyed by group: the same id in another group is free.
            await using var otherGroup = await otherApp.TryLockAsync(id, "other", CancellationToken.None);
            Assert.True(otherGroup.Successful);
        }

        // Leaving the block disposed both held and otherGroup, so the lock in the default group is
        // free again.
        Assert.False((await otherApp.CheckIsLockedAsync(id, CancellationToken.None)).IsLocked);
        await using var after = await otherApp.TryLockAsync(id, CancellationToken.None);
        Assert.True(after.Successful);
    }

    [Fact]
    public async Task A_timed_try_lock_gives_up_at_its_timeout_and_takes_the_lock_once_it_is_released()
    {
        var appA = await Connect();
        await using var holder = Manager(appA);
        await using var otherApp = Manager(await Connect());
        await using var sameApp = Manager(appA);
        var id = Guid.NewGuid();
        // held is disposed by hand in the middle of the test, so it is not declared with await
        // using.
        var held = await holder.LockAsync(id, CancellationToken.None);

        var watch = Stopwatch.StartNew();
        // A 300 ms try against a held lock must fail. The elapsed-time check (250 to 5000 ms)
        // shows it waited about its timeout rather than giving up at once or hanging.
        await using (var refused = await otherApp.TryLockWithTimeoutAsync(id, TimeSpan.FromMilliseconds(300), CancellationToken.None))
            Assert.False(refused.Successful);
        Assert.InRange(watch.ElapsedMilliseconds, 250, 5000);

        // Both a waiter of another application (polling the server) and one of the same application (waiting for the
        // local release) get the lock in turn after the holder lets go.
        var otherWaiter = otherApp.TryLockWithTimeoutAsync(id, TimeSpan.FromSeconds(10), CancellationToken.None);
        var localWaiter = sameApp.TryLockWithTimeoutAsync(id, TimeSpan.FromSeconds(10), CancellationToken.None);
        // The pause lets both waiters start waiting before the holder lets go.
        await Task.Delay(200);
        await held.DisposeAsync();
        // Only one waiter can hold the lock at a time, so the second completes only after the
        // first one's handle is disposed below.
        var first = await Task.WhenAny(otherWaiter, localWaiter);
        Assert.True((await first).Successful);
        await (await first).DisposeAsync();
        var second = first == otherWaiter ? localWaiter : otherWaiter;
        Assert.True((await second).Successful);
        await (await second).DisposeAsync();
    }

    [Fact]
    public async Task A_manager_re_enters_its_own_lock_and_releases_it_on_the_last_dispose_or_its_own_dispose()
    {
        await using var other = Manager(await Connect());
        // holder is disposed by hand at the end of the test, so it is not declared with await
        // using.
        var holder = Manager(await Connect());
        var id = Guid.NewGuid();

        var first = await holder.LockAsync(id, CancellationToken.None);
        var again = await holder.TryLockAsync(id, CancellationToken.None);
        Assert.Same(first, again);
        Assert.Equal(2, again.TimesTaken);
        await again.DisposeAsync();
        Assert.True((await other.CheckIsLockedAsync(id, CancellationToken.None)).IsLocked);
        await first.DisposeAsync();
        Assert.False((await other.CheckIsLockedAsync(id, CancellationToken.None)).IsLocked);

        // Two more takes on one handle, then the manager itself is disposed while the count is 2.
        // That clears Successful on the handle and frees the entry on the server without the
        // handle being disposed.
        var taken = await holder.LockAsync(id, CancellationToken.None);
        await holder.LockAsync(id, CancellationToken.None);
        await holder.DisposeAsync();
        Assert.False(taken.Successful);
        Assert.False((await other.CheckIsLockedAsync(id, CancellationToken.None)).IsLocked);
    }

    [Fact]
    public async Task The_server_releases_the_locks_of_an_application_whose_connections_close()
    {
        var appA = await Connect();
        var holder = Manager(appA);
        await using var other = Manager(await Connect());
        var id = Guid.NewGuid();
        Assert.True((await holder.LockAsync(id, CancellationToken.None)).Successful);

        // Disposing the pool closes appA's connections. holder is never disposed, so any release
        // must come from the server.
        appA.Dispose();

        var free = false;
        // Polls up to 100 times, 50 ms apart (about five seconds), because the server frees the
        // locks only after it notices the close.
        for (var i = 0; i < 100 && !free; i++, await Task.Delay(50))
            free = !(await other.CheckIsLockedAsync(id, CancellationToken.None)).IsLocked;
        Assert.True(free);
        await using var taken = await other.TryLockAsync(id, CancellationToken.None);
        Assert.True(taken.Successful);
    }

    [Fact]
    public async Task After_the_server_restarts_the_pool_reconnects_and_locks_again()
    {
        // The client finds a connection dead when nothing came back within the timeout handed out at sign-in.
        var restarted = new LockManagerServer(IPAddress.Loopback, 0, "user", "secret", TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(6));
        restarted.Start();
        // This test stops and replaces its server, so it builds its own instead of using the
        // shared one. The port is kept so the replacement listens where the pool expects it.
        var port = restarted.Port;
        var connections = new TcpConnectionManager(new LockmanagerSettings("127.0.0.1", "user", "secret", port, 1, 1), Logger);
        _owned.Add(connections);
        await connections.WaitForConnection(true, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
        await using var manager = Manager(connections);
        var id = Guid.NewGuid();
        await using (var before = await manager.TryLockAsync(id, CancellationToken.None))
            Assert.True(before.Successful);

        await restarted.DisposeAsync();
        // The replacement listens on the same port but is built without the two extra time spans.
        // The pool has to find its old connections dead and sign in again.
        restarted = new LockManagerServer(IPAddress.Loopback, port, "user", "secret");
        restarted.Start();
        try
        {
            // Twenty seconds leaves room for the pool to notice the dead connection and reconnect
            // before the try succeeds.
            await using var after = await manager.TryLockWithTimeoutAsync(id, TimeSpan.FromSeconds(20), CancellationToken.None);
            Assert.True(after.Successful);
        }
        finally
        {
            // finally stops the replacement server even when the assertion fails, since the
            // class's DisposeAsync only disposes _server.
            await restarted.DisposeAsync();
        }
    }

    [Fact]
    public async Task Error_replies_throw_and_a_refused_sign_in_leaves_no_connection()
    {
        await using var manager = Manager(await Connect());
        // The server answers Guid.Empty with an error reply. The client raises it as
        // TcpLockManagerException carrying the server-side exception type name.
        var error = await Assert.ThrowsAsync<TcpLockManagerException>(() => manager.TryLockAsync(Guid.Empty, CancellationToken.None));
        Assert.Equal("ArgumentException", error.ExceptionType);

        var refused = await Connect("wrong", wait: false);
        // The pool built with the wrong password cannot be awaited for a connection, so the test
        // gives the sign-in attempt half a second to be refused.
        await Task.Delay(500);
        Assert.False(refused.GetHasAvailableConnection());
        await using var unconnected = Manager(refused);
        // With no connection available, TryLockAsync reports failure instead of throwing.
        Assert.False((await unconnected.TryLockAsync(Guid.NewGuid(), CancellationToken.None)).Successful);
    }
}
