/*
 * Builds ILockManager instances; each one it returns is both IDisposable and IAsyncDisposable.
 */
namespace Weltetor.Wildcat.Shared.Services.Locking;

public interface ILockManagerFactory
{
    public ILockManager BuildLockManager();
}
