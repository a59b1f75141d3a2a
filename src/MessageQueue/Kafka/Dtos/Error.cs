/*
 * Snapshots a Confluent.Kafka Error's flags, reason and code so callers need not reference the
 * library type.
 */
using Confluent.Kafka;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class Error : IError
    {
        internal Error(Confluent.Kafka.Error error)
        {
            IsError = error.IsError;
            Reason = error.Reason;
            IsFatal = error.IsFatal;
            // The ErrorCode enum is stored as its underlying int value.
            Code = (int)error.Code;
            IsBrokerError = error.IsBrokerError;
            IsLocalError = error.IsLocalError;
        }

        public bool IsError { get; }

        public string Reason { get; }

        public bool IsFatal { get; }

        public int Code { get; }

        public bool IsBrokerError { get; }

        public bool IsLocalError { get; }
    }
}
