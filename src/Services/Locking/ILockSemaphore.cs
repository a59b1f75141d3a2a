/*
 * Declares contracts for locks keyed by Guid: a container hands out one lock object per key, and
 * each lock offers awaitable, cancellable locking and reports its waiters and state.
 */
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Locking
{
    public interface ILockSemaphorContainer
    {
        ILockSemaphore GetOrCreate(System.Guid key);
        ILockSemaphore Get(System.Guid key);
    }

    public interface ILockSemaphore : System.IDisposable
    {
        public long NumberOfAwaiters { get; }
        public bool IsLocked { get; }
        public Task<bool> Lock(System.Threading.CancellationToken cancellationToken);
        public Task<bool> TryLock(System.Threading.CancellationToken cancellationToken);
        public void Unlock();
    }
}
