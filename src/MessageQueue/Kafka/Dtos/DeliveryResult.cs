/*
 * Turns a Confluent.Kafka delivery outcome or a caught exception into an immutable result; both
 * failure forms use -1 for partition and offset and DateTime.MinValue for the timestamp.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    public class DeliveryResult : IDeliveryResult
    {
        public DeliveryResult(Confluent.Kafka.DeliveryResult<byte[], byte[]> result)
        {
            // Success needs a non-null result whose status is Persisted; NotPersisted or
            // PossiblyPersisted count as failure.
            Success = result is null ? false:  result.Status == Confluent.Kafka.PersistenceStatus.Persisted;
            Topic = result?.Topic;
            Partition = result is null ? -1: result.Partition.Value;
            Offset = result is null? -1: result.Offset.Value;
            UtcTimestamp = result is null ? DateTime.MinValue : result.Timestamp.UtcDateTime;
        }

        public DeliveryResult(Exception ex)
        {
            // Only this constructor sets Error; the other leaves it null.
            this.Error = ex;
            Success = false;
            Topic = null;
            Partition = -1;
            Offset = -1;
            UtcTimestamp = DateTime.MinValue;
        }

        public bool Success { get; }

        public string Topic { get; }

        public int Partition { get; }

        public long Offset { get; }

        public DateTime UtcTimestamp { get; }

        public Exception Error { get; }
    }
}
