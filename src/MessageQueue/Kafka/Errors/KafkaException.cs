/*
 * Exception that carries an ErrorCodes value next to its message, so handlers can branch on the
 * code.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Errors
{
    public class KafkaException : Exception
    {
        public KafkaException(ErrorCodes errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCodes ErrorCode { get; }
    }
}
