/*
 * Acquires locks keyed by a Guid, optionally within a named group or described by a LockRequest,
 * and reports lock status without taking a lock. Each acquisition returns an ILock, so callers
 * check its Successful flag and release it by disposing it. The manager itself is disposable as
 * well. The obsolete LockOnContextAsync returns only a bool, with no lock object to release.
 */
using System.Runtime.CompilerServices;

namespace Weltetor.Wildcat.Shared.Services.Locking;

public interface ILockManager : IAsyncDisposable, IDisposable
{
    public Task<ILock> LockAsync(Guid key, CancellationToken cancellationToken);

    public Task<ILock> LockAsync(LockRequest lockRequest, CancellationToken cancellationToken);

    public Task<ILock> LockAsync(Guid key, string group, CancellationToken cancellationToken);

    /// <summary>
    /// The only overload returning an ILock that takes an explicit timeout; the others accept only
    /// a cancellation token.
    /// </summary>
    public Task<ILock> TryLockWithTimeoutAsync(Guid key, TimeSpan timeout, CancellationToken cancellationToken);

    public Task<ILock> TryLockAsync(Guid key, CancellationToken cancellationToken);

    public Task<ILock> TryLockAsync(LockRequest lockRequest, CancellationToken cancellationToken);

    public Task<ILock> TryLockAsync(Guid key, string group, CancellationToken cancellationToken);

    public Task<LockStatus> CheckIsLockedAsync(Guid key, CancellationToken cancellationToken);

    public Task<LockStatus> CheckIsLockedAsync(Guid key, string group, CancellationToken cancellationToken);

    /// <summary>
    /// CallerFilePath makes the compiler pass the source file path of the calling code when caller
    /// is omitted, so callers normally leave it out.
    /// </summary>
    public void RegisterLockName(Guid lockId, string name, string reason, [CallerFilePath] string caller = "");

    // A lock taken this way needs its lockmanager to be disposed. Consider using the lock with an using statement for automatic resource clean up.
    [Obsolete("Use TryLockWithTimeoutAsync().LockOnContext() instead. Locks taken by .LockOnContext() require their lockmanager to be disposed.")]
    public Task<bool> LockOnContextAsync(Guid lockId, TimeSpan timeout, CancellationToken cancellationToken);
}
