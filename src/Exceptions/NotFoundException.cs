/*
 * Not-found exception with a message and an optional Guid error code, which stays Guid.Empty when
 * only a message is given.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class NotFoundException : CustomException
{
    public NotFoundException(string message)
        : base(message)
    {
    }

    [JsonConstructor]
    public NotFoundException(Guid errorCode, string message)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public Guid ErrorCode { get; private set; }
}
