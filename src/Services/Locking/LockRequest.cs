using System.Runtime.CompilerServices;

namespace Weltetor.Wildcat.Shared.Services.Locking;

/// <summary>
/// Information regarding a lock request
/// </summary>
/// <param name="LockId">Unique identifier for the lock - required for release</param>
/// <param name="Name">Lock Name</param>
/// <param name="Reason">Reason for lock</param>
/// <param name="Timeout">Maximum Timespan that the lock should be held before releasing</param>
/// <param name="Group">Locks in the group will timeout each-other</param>
/// <param name="Caller">Automatically populated with the Caller's FilePath</param>
public record LockRequest(
    Guid LockId, 
    string? Name, 
    string? Reason, 
    TimeSpan? Timeout = default,
    string? Group = default, 
    [CallerFilePath] string? Caller = "");
