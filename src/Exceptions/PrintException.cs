/*
 * Print failure exception carrying a message and a required Guid error code.
 */
using System;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class PrintException : CustomException
{
    public PrintException(string message, Guid errorCode) : base(message)
    {
        ErrorCode = errorCode;
    }

    public Guid ErrorCode { get; }
}
