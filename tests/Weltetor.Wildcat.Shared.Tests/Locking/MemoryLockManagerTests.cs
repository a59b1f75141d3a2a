/*
 * Checks the in-memory lock manager with two managers built from one MemoryLockManagerFactory, so
 * that both use one lock table. The first test takes a lock twice on one manager and shows the
 * second take returns the same handle with a count of two. It then follows that count down through
 * two disposes before the other manager can take the lock. The second test shows that disposing
 * the holding manager, not its handle, releases what it held.
 */
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;
using Weltetor.Wildcat.Shared.Services.Locking;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Locking;

/// <summary>
/// In-process locks: managers from one factory exclude each other; a manager re-enters its own lock.
/// </summary>
[Collection("In-process locks")]
public class MemoryLockManagerTests
{
    [Fact]
    public async Task Other_managers_are_refused_while_held_and_the_holder_re_enters_until_the_last_dispose()
    {
        await using var factory = new MemoryLockManagerFactory();
        await using var holder = factory.BuildLockManager();
        await using var other = factory.BuildLockManager();
        var id = Guid.NewGuid();

        // LockAsync takes a full request with name, reason and group, while TryLockAsync below
        // passes only id and group. Both reach the same entry for this id and group, so the second
        // call re-enters instead of being refused.
        var first = await holder.LockAsync(new LockRequest(id, "order", "paying", Group: "g"), CancellationToken.None);
        var again = await holder.TryLockAsync(id, "g", CancellationToken.None);
        Assert.True(first.Successful);
        Assert.Same(first, again);
        // TimesTaken counts the takes on one handle: 1 after LockAsync, 2 after the re-entering
        // TryLockAsync.
        Assert.Equal(2, again.TimesTaken);
        Assert.False((await other.TryLockAsync(id, "g", CancellationToken.None)).Successful);
        Assert.True((await other.CheckIsLockedAsync(id, "g", CancellationToken.None)).IsLocked);

        // Disposing one take drops the count from 2 to 1, so the lock still shows as held to the
        // other manager.
        await again.DisposeAsync();
        Assert.True((await other.CheckIsLockedAsync(id, "g", CancellationToken.None)).IsLocked);
        await first.DisposeAsync();
        Assert.False((await other.CheckIsLockedAsync(id, "g", CancellationToken.None)).IsLocked);
        // With the count at zero the entry is gone, so the other manager's try succeeds; await
        // using releases it at the end.
        await using var taken = await other.TryLockAsync(id, "g", CancellationToken.None);
        Assert.True(taken.Successful);
    }

    [Fact]
    public async Task Disposing_a_manager_frees_its_locks()
    {
        await using var factory = new MemoryLockManagerFactory();
        // holder is not declared with await using because the test disposes it itself below, and
        // that dispose alone must free the lock.
        var holder = factory.BuildLockManager();
        await using var other = factory.BuildLockManager();
        var id = Guid.NewGuid();
        Assert.True((await holder.LockAsync(id, CancellationToken.None)).Successful);
        Assert.False((await other.TryLockAsync(id, CancellationToken.None)).Successful);

        // The handle from LockAsync is never disposed, so only the manager's own dispose can free
        // the entry.
        await holder.DisposeAsync();

        await using var taken = await other.TryLockAsync(id, CancellationToken.None);
        Assert.True(taken.Successful);
    }
}
