/*
 * Tracks held TCP locks in one thread-safe map. Each entry is keyed by an id joined to a group
 * name, and callers look up, add and remove entries under that key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public class TcpSessionTracker
{
    private readonly ConcurrentDictionary<string, TcpLock> _heldLocks;
    public TcpSessionTracker()
    {
        _heldLocks = new ConcurrentDictionary<string, TcpLock>();
    }

    /// <summary>
    /// The key is the Guid's default 36-character form followed directly by the group, with no
    /// separator.
    /// </summary>
    internal bool TryGetValue(Guid key, string group, out TcpLock lockObject)
        => _heldLocks.TryGetValue(key.ToString() + group, out lockObject);

    internal bool TryRemove(Guid id, string group, out TcpLock existingLock)
        => _heldLocks.TryRemove(id.ToString() + group, out existingLock);

    internal bool TryAdd(Guid id, string group, TcpLock tcpLock)
        => _heldLocks.TryAdd(id.ToString() + group, tcpLock);

    /// <summary>
    /// Scans every held lock and filters on ManagerId, so the cost grows with the total number of
    /// locks.
    /// </summary>
    internal IEnumerable<TcpLock> GetValues(Guid managerId)
        => _heldLocks.Values.Where(i => i.ManagerId == managerId);

    internal int GetCount(Guid managerId)
        => GetValues(managerId).Count();
}
