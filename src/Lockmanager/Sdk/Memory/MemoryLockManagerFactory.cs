using Weltetor.Wildcat.Shared.Services.Locking;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;

/// <summary>
/// Owns one MemoryLockManager and disposes it along with itself.
/// </summary>
public class MemoryLockManagerFactory : IAsyncDisposable
{
    private readonly ILockManager _lockManager;

    public MemoryLockManagerFactory()
    {
        _lockManager = new MemoryLockManager();
    }

    public ILockManager LockManager => _lockManager;

    public async ValueTask DisposeAsync()
    {
        await _lockManager.DisposeAsync().ConfigureAwait(false);
    }
}
