/*
 * Holds fixed Guid codes that identify kinds of message queue failure, for use as the error code
 * of a MessageQueueException.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.MessageQueue;

[ErrorCode]
public static class MessageQueueErrorCodes
{
    public static Guid InvalidEnvelopeData = new("1e00c1d4-3124-4e51-a7aa-dd29eb1ce40a");
    public static Guid FailedToProduce = new("32a035de-5c1d-4211-96e6-ef125808de26");
}
