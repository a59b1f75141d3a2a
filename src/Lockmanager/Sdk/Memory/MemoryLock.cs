/*
 * In-process lock handle whose TimesTaken counts re-entrant acquisitions: Lock raises the count
 * and marks it held, and disposing a held handle lowers the count and then asks its manager to
 * remove it.
 */
using Weltetor.Wildcat.Shared.Services.Locking;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;
public class MemoryLock(Guid lockId, MemoryLockManager memoryLockManager) : ILock
{
    private readonly MemoryLockManager _memoryLockManager = memoryLockManager;

    public bool  Successful { get; private set; }
    public Guid  LockId     { get; private set; } = lockId;
    public string? Reason     { get; private set; }
    public string? Group      { get; private set; }
    public string? Caller     { get; private set; }
    public long  TimesTaken { get; private set; }

    internal Guid ManagerId => _memoryLockManager.Id;

    /// <summary>
    /// Example: taken twice gives TimesTaken 2; the first dispose leaves 1 with Successful still
    /// true, and the second reaches 0, clears Successful and lets Remove drop it.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
        if ( Successful && --TimesTaken <= 0 )
        {
            Successful = false;
        }

        _memoryLockManager.Remove( this );
    }

    public void SetGroup(string group)
    {
        Group = group;
    }

    public ValueTask DisposeAsync()
    {
        Dispose();
        return new ValueTask();
    }
    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    internal ILock Lock()
    {
        TimesTaken++;
            Successful = true;
        return this;
    }
}
