/*
 * Exception for rejected requests, optionally carrying a Guid error code and an arbitrary
 * additional data object along with the message and inner exception. Constructors that omit a
 * field leave it at its default: Guid.Empty for ErrorCode and null for AdditionalData.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class BadRequestException : CustomException
{
    public BadRequestException()
    {
    }

    public BadRequestException(string message)
        : base(message)
    {
    }

    public BadRequestException(Guid errorCode, string message)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public BadRequestException(string message, object additionalData)
        : base(message)
    {
        AdditionalData = additionalData;
    }

    public BadRequestException(Guid errorCode, string message, object additionalData)
        : base(message)
    {
        ErrorCode = errorCode;
        AdditionalData = additionalData;
    }

    public BadRequestException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public BadRequestException(Guid errorCode, string message, Exception innerException)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
    }

    /// <summary>
    /// Takes all four values so Json.NET can rebuild a serialized instance with every field,
    /// matching parameters to property names.
    /// </summary>
    [JsonConstructor]
    private BadRequestException(Guid errorCode, string message, Exception innerException, object additionalData)
        : base(message, innerException)
    {
        ErrorCode = errorCode;
        AdditionalData = additionalData;
    }

    public Guid ErrorCode { get; private set; }

    public object AdditionalData { get; private set; }
}
