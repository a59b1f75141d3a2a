/*
 * Obsolete exception that carries a message, an optional Guid error code and an optional inner
 * exception, but no additional data. ErrorCode stays Guid.Empty unless a constructor that takes a
 * code is used; the Json.NET constructor takes all three values.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

[Obsolete("Use BadRequestException instead")]
public class ValidationException : CustomException
{
    public ValidationException()
    {
    }

    public ValidationException(string message)
        : base(message)
    {
    }

    public ValidationException(Guid errorCode, string message)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public ValidationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    [JsonConstructor]
    public ValidationException(Guid errorCode, string message, Exception innerException)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    public Guid ErrorCode { get; private set; }
}
