namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contain information about <see cref="IPartition"/>
/// </summary>
public interface IPartition
{
    /// <summary>
    /// Contains information about the error (null if no error)
    /// </summary>
    public IError Error { get; }
    /// <summary>
    /// The in-sync replica brokers; may be empty. Can be safely consumed from the owning MetadataHandlers (does not wrap <see cref="!:RdKafka.CSharp.Partition_leader_handle" /> or <see cref="!:RdKafka.CSharp.Partition_isrs_handle" />.)
    /// </summary>
    public int[] InSyncReplicas { get; }
    /// <summary>
    /// The id of broker where partition leader is located
    /// </summary>
    public int Leader { get; }
    /// <summary>
    /// The id of <see cref="IPartition"/>
    /// </summary>
    public int PartitionId { get; }
    /// <summary>
    /// The replica brokers; may be empty. Can be safely consumed from the owning MetadataHandlers (does not wrap <see cref="!:RdKafka.CSharp.Partition_leader_handle" /> or <see cref="!:RdKafka.CSharp.Partition_isrs_handle" />.)
    /// </summary>
    public int[] Replicas { get; }
}
