/*
 * BadRequestException variant whose constructors always require a Guid error code and leave
 * AdditionalData null.
 */
using System;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class ExternalAuthorizationException : BadRequestException
{
    public ExternalAuthorizationException(Guid errorCode, string message)
        : base(errorCode, message)
    {
    }

    public ExternalAuthorizationException(Guid errorCode, string message, Exception innerException)
        : base(errorCode, message, innerException)
    {
    }
}
