/*
 * An immutable value holding a topic, partition, offset and `SpecialOffset` marker, all set once
 * by the constructor.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    public class TopicPartitionOffset : ITopicPartitionOffset
    {
        public TopicPartitionOffset(string topic, int partition, long offset, SpecialOffset specialOffset)
        {
            Topic = topic;
            Partition = partition;
            Offset = offset;
            SpecialOffset = specialOffset;
        }

        public string Topic { get; }
        public int Partition { get; }
        public long Offset { get; }
        public SpecialOffset SpecialOffset { get; }
    }
}
