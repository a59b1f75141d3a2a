/*
 * A named topic with partitions. GetMaxUnconsumed returns a partition, its consumer and a nullable
 * unconsumed count.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface ITopic
{
    public record struct UnconsumedInfo(IPartition Partition, IPartitionConsumer Consumer, long? Unconsumed);

    string Name { get; }
    IReadOnlyCollection<IPartition> Partitions { get; }
    UnconsumedInfo GetMaxUnconsumed();
}
