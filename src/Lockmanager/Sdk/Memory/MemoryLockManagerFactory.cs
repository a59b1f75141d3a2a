using Weltetor.Wildcat.Shared.Services.Locking;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;

/// <summary>
/// Owns one MemoryLockManager and disposes it along with itself; BuildLockManager gives a new
/// manager over the same in-process locks.
/// </summary>
public class MemoryLockManagerFactory : ILockManagerFactory, IAsyncDisposable
{
    private readonly ILockManager _lockManager;

    public MemoryLockManagerFactory()
    {
        _lockManager = new MemoryLockManager();
    }

    public ILockManager LockManager => _lockManager;

    public ILockManager BuildLockManager() => new MemoryLockManager();

    public async ValueTask DisposeAsync()
    {
        await _lockManager.DisposeAsync().ConfigureAwait(false);
    }
}
