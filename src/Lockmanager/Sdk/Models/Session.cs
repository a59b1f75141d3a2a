/*
 * Mutable record of a held lock: lock and session ids, owner name and id, duration, and UTC
 * creation and expiry times; User defaults to an empty string.
 */
namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class Session
{
    public Guid LockId { get; set; }
    public string Name { get; set; }
    public string User { get; set; } = string.Empty;
    public Guid SessionId { get; set; }
    public Guid UserId { get; set; }
    public TimeSpan LockedFor { get; set; }
    public DateTime ExpireTimeUtc { get; set; }
    public DateTime CreatedTimeUtc { get; set; }
}
