/*
 * Adapts two kinds of Kafka partition info, cluster metadata and topic descriptions, into one
 * read-only `IPartition` shape.
 */
using System.Linq;
using Confluent.Kafka;
using Confluent.Kafka.Admin;


namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class Partition : IPartition
    {
        internal Partition(PartitionMetadata partition)
        {
            PartitionId = partition.PartitionId;
            Leader = partition.Leader;
            Replicas = partition.Replicas;
            InSyncReplicas = partition.InSyncReplicas;
            Error = partition.Error == null ? null : new Error(partition.Error);
        }

        internal Partition(TopicPartitionInfo partition)
        {
            PartitionId = partition.Partition;
            // When there is no leader, Leader becomes -1, and null replica or ISR lists become
            // empty arrays; this path never carries an error.
            Leader = partition.Leader?.Id ?? -1;
            Replicas = partition.Replicas?.Select(i => i.Id).ToArray() ?? [];
            InSyncReplicas = partition.ISR?.Select(i => i.Id).ToArray() ?? [];
            Error = null;
        }

        public int PartitionId { get; }
        public int Leader { get; }
        public int[] Replicas { get; }
        public int[] InSyncReplicas { get; }
        public IError? Error { get; }
    }
}
