/*
 * Exception that carries the lock service's outcome code and error details as properties, leaving
 * the base message at its default.
 */
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Exceptions;

public class LockManagerLockedException : Exception
{
    public LockManagerLockedException( LockSuccessCode lockSuccessCode, Error error )
    {
        LockSuccessCode = lockSuccessCode;
        Error = error;
    }

    public LockSuccessCode LockSuccessCode { get; }
    public Error Error { get; }
}
