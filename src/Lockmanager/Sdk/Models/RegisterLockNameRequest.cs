/*
 * Immutable request pairing a lock id with a name; both are set only through the constructor.
 */
using JetBrains.Annotations;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

public class RegisterLockNameRequest
{
    public RegisterLockNameRequest( Guid lockId, string name )
    {
        LockId = lockId;
        Name = name;
    }

    [PublicAPI]
    public Guid     LockId { get; }
    public string Name   { get; }
}
