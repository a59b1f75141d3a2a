/*
 * Maps an ordering key to a stable bucket from 0 to count-1, used for partition headers and for
 * picking a pooled producer.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public static class OrderedMessageRouting
{
    public const string KeyHeader = "OrderingKey";
    public const string PartitionHeader = "OrderingPartition";

    public static int GetBucket(string key, int count)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(count);

        // An XOR-multiply over the UTF-8 bytes with wrapping uint arithmetic, so the result
        // depends only on the key's bytes.
        uint hash = 2166136261;
        foreach (var value in global::System.Text.Encoding.UTF8.GetBytes(key))
        {
            hash = (hash ^ value) * 16777619;
        }

        return (int)(hash % (uint)count);
    }
}
