/*
 * Immutable request carrying a session id and an expiry duration for that session's lock.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class RenewLockRequest
{
    public RenewLockRequest( Guid sessionId, TimeSpan expireTime )
    {
        SessionId = sessionId;
        LockExpireTime = expireTime;
    }

    public Guid SessionId { get; }
    public TimeSpan LockExpireTime { get; }
}
