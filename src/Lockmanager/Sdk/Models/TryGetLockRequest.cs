/*
 * Immutable acquisition request holding the lock id, an optional existing session, an expire time,
 * a maximum wait time and a name, all fixed at construction.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;
public class TryGetLockRequest
{
    public TryGetLockRequest(
        Guid                            lockId,
                Guid?                        existingSession,
                TimeSpan                     expireTime,  TimeSpan maxWaitTime, string name )
    {
        LockId = lockId;
        ExistingSession = existingSession;
        ExpireTime = expireTime;
        MaxWaitTime = maxWaitTime;
        Name = name;
    }

    public Guid    LockId         { get; }
    public Guid?   ExistingSession { get; }
    public TimeSpan                ExpireTime { get; }
    public TimeSpan MaxWaitTime { get; }
    public string   Name        { get; }
}
