/*
 * Cache failure exception; both constructors require a message, and the second also keeps the
 * cause.
 */
using System;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class CacheException : CustomException
{
    public CacheException(string message)
        : base(message)
    {
    }

    public CacheException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
