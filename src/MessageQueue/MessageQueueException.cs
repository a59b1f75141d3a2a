/*
 * Exception for message queue failures that carries a Guid error code, such as those in
 * MessageQueueErrorCodes, alongside the message and an optional inner exception.
 */
using Weltetor.Wildcat.Shared.Exceptions;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessageQueueException : CustomException
{
    public MessageQueueException(Guid errorCode, string errorText)
        : base(errorText)
    {
        ErrorCode = errorCode;
    }

    public MessageQueueException(Guid errorCode, string errorText, Exception inner)
        : base(errorText, inner)
    {
        ErrorCode = errorCode;
    }

    public Guid ErrorCode { get; }
}
