/*
 * Keeps in-process locks in a static dictionary keyed by group and then lock id, so every instance
 * sees the same locks. Acquiring never waits. A free id normally gets a new held MemoryLock, an id
 * held by this same manager is re-entered on the existing object, and an id held by another
 * manager yields a fresh MemoryLock that is not Successful. Disposing a returned lock calls
 * Remove, and disposing the manager drops every lock it created. Status checks look up the stored
 * lock and report its Successful flag.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Services.Locking;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;
/// <summary>
/// In-memory ILockManager for local or test use. Locks live in per-group dictionaries shared by all
/// managers of the process, and a lock is re-entrant only for the manager that created it.
/// </summary>
public class MemoryLockManager : ILockManager
{
    private const string _defaultGroup = "default";
    /// <summary>
    /// The outer key is the group name and the inner key is the lock id; being static, it makes
    /// separate manager instances contend for the same ids.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<Guid, MemoryLock>> _locks = new();

    public MemoryLockManager()
    {
        Id = Guid.NewGuid();
    }

    /// <summary>
    /// Compared against MemoryLock.ManagerId to decide re-entrancy and which locks this manager may
    /// remove.
    /// </summary>
    public Guid Id { get; init; }

    public Task<ILock> LockAsync( LockRequest lockRequest, CancellationToken cancellationToken )
    {
        RegisterLockName( lockRequest.LockId, lockRequest.Name, lockRequest.Reason, lockRequest.Caller );
        // With a Timeout the call goes to TryLockWithTimeoutAsync, which locks in the default
        // group; without one the request's group is used, falling back to the default group when
        // it is null.
        return lockRequest.Timeout != null ? this.TryLockWithTimeoutAsync( lockRequest.LockId, lockRequest.Timeout.Value, cancellationToken ) : LockAsync( lockRequest.LockId, lockRequest.Group ?? _defaultGroup, cancellationToken );
    }

    public Task<ILock> TryLockAsync( LockRequest lockRequest, CancellationToken cancellationToken )
    {
        RegisterLockName( lockRequest.LockId, lockRequest.Name, lockRequest.Reason, lockRequest.Caller );
        // Both lock paths end in the same non-blocking LockAsync, so this behaves like LockAsync.
        return lockRequest.Timeout != null ? this.TryLockWithTimeoutAsync( lockRequest.LockId, lockRequest.Timeout.Value, cancellationToken ) : TryLockAsync( lockRequest.LockId, lockRequest.Group ?? _defaultGroup, cancellationToken );
    }

    public Task<ILock> LockAsync( Guid key, CancellationToken cancellationToken ) { return LockAsync( key, _defaultGroup, cancellationToken ); }

    public Task<ILock> LockAsync( Guid key, string group, CancellationToken cancellationToken)
    {
        // TryAdd after the check tolerates another thread creating the group first; the indexer
        // then reads whichever dictionary was stored.
        if ( !_locks.ContainsKey( group ) )
        {
            _locks.TryAdd( group, new ConcurrentDictionary<Guid, MemoryLock>() );
        }

        var locks = _locks[group];
        var setLock = new MemoryLock( key, this );
        setLock.SetGroup( group );
        // For another manager's lock the unlocked setLock is returned, so callers must test
        // Successful rather than rely on the call blocking.
        if ( locks.TryGetValue( key, out var existingLock ) )
        {
            return Task.FromResult( existingLock.ManagerId != Id ? setLock : existingLock.Lock() );
        }

        // If a concurrent caller adds the id between the lookup and this line, TryAdd fails and
        // setLock is returned with Successful false.
        if ( locks.TryAdd( key, setLock ) )
            setLock.Lock();

        return Task.FromResult<ILock>( setLock );
    }

    public Task<ILock> TryLockWithTimeoutAsync( Guid key, TimeSpan timeout, CancellationToken cancellationToken ) { return LockAsync( key, _defaultGroup, cancellationToken ); }
    public Task<ILock> TryLockAsync( Guid key, CancellationToken cancellationToken ) { return LockAsync( key, _defaultGroup, cancellationToken ); }
    public Task<ILock> TryLockAsync( Guid key, string group, CancellationToken cancellationToken ) { return LockAsync( key, group, cancellationToken ); }
    public Task<LockStatus> CheckIsLockedAsync( Guid key, CancellationToken cancellationToken ) { return CheckIsLockedAsync( key, _defaultGroup, cancellationToken ); }

    public async Task<LockStatus> CheckIsLockedAsync( Guid key, string group, CancellationToken cancellationToken )
    {
        await Task.CompletedTask;
        if ( _locks.ContainsKey( group ) )
        {
            return _locks[group].TryGetValue( key, out var memoryLock ) ? new LockStatus( memoryLock.Successful, memoryLock.Reason, memoryLock.Caller ) : new LockStatus( false, null, null );
        }

        return new LockStatus( false, null, null );
    }


    /// <summary>
    /// Acquires in the default group and reports only whether the returned lock is Successful.
    /// </summary>
    public async Task<bool> LockOnContextWithTimeoutAsync( Guid key, TimeSpan timeout, CancellationToken cancellationToken )
    {
        var _ = await LockAsync( key, _defaultGroup, cancellationToken );
        return _.Successful;
    }

    public void RegisterLockName( Guid lockId, string name ) { }
    public void RegisterLockName( Guid lockId, string name, string reason, [CallerMemberName] string caller = "" ) { }
    public Task<bool> CheckIsLockedAsync( Guid key ) { return CheckIsLockedAsync( key, _defaultGroup ); }

    public async Task<bool> CheckIsLockedAsync( Guid key, string group )
    {
        await Task.CompletedTask;
        // True only when the group exists, the id is stored and the stored lock is still
        // Successful.
        return _locks.ContainsKey( group ) && _locks[group].TryGetValue( key, out var memoryLock ) && memoryLock.Successful;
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

    public Task<bool> LockOnContextAsync( Guid lockId, TimeSpan timeout, CancellationToken cancellationToken )
    {
        return TryLockWithTimeoutAsync(lockId, timeout, cancellationToken).LockOnContext();
    }

    /// <summary>
    /// Called from MemoryLock disposal. It returns early while re-entrant holds remain, and the
    /// ownership check stops a non-owning manager's unlocked handle from evicting the real holder.
    /// </summary>
    internal void Remove( MemoryLock memoryLock )
    {
        if ( memoryLock.TimesTaken > 0 )
            return;

        var locks = _locks[memoryLock.Group ?? _defaultGroup];

        // only remove locks created by this lock manager
        if ( locks.TryGetValue( memoryLock.LockId, out var existingLock ) && existingLock.ManagerId != Id )
            return;

        // remove, and add back if still held
        if ( locks.TryRemove( memoryLock.LockId, out var removedLock ) && removedLock.Successful )
            locks.TryAdd( memoryLock.LockId, removedLock );
    }

    /// <summary>
    /// Example: manager A holds ids in groups default and x; disposing A removes those entries, and
    /// if x is then empty it is queued for group removal.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
        // remove all the locks created by this manager
        List<string> removeList = null;
        foreach (var locksByGroup in _locks)
        {
            foreach ( var lockByKey in locksByGroup.Value )
            {
                if (lockByKey.Value.ManagerId == Id)
                    locksByGroup.Value.TryRemove(lockByKey.Key, out _);
            }

            if (!locksByGroup.Value.IsEmpty)
                continue;

            removeList ??= [];
            removeList.Add(locksByGroup.Key);
        }

        // because a 'checker' may still retrieve the group entry and add a
        // new lock, we remove it and then revert if a lock has been
        // added to the group
        if (removeList is not { Count: > 0 } ) return;
        foreach (var group in removeList)
        {
            if (_locks.TryRemove(group, out var removedLocks) && !removedLocks.IsEmpty)
                _locks.TryAdd(group, removedLocks);
        }
    }
}
