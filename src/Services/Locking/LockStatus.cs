namespace Weltetor.Wildcat.Shared.Services.Locking;

/// <summary>
/// Information regarding the lock status
/// </summary>
/// <param name="IsLocked">If the lock is currently locked</param>
/// <param name="Reason">Reason for the lock</param>
/// <param name="Caller">File path of the caller</param>
public record LockStatus(bool IsLocked, string? Reason, string? Caller);
