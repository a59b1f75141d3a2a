/*
 * Pairs a consumer name with its offset in one partition; the offset may be null.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class PartitionConsumer : IPartitionConsumer
{
    public PartitionConsumer(string consumerName, long? offset)
    {
        ConsumerName = consumerName;
        Offset = offset;
    }

    public string ConsumerName { get; }

    public long? Offset { get; }
}
