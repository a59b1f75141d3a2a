/*
 * Tracks a partition's start and end offsets and the consumers reading it, and finds the consumer
 * that is furthest behind.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class Partition : IPartition
{
    public Partition(int number)
    {
        Start = null;
        End = null;
        Consumers = null;
        Number = number;
    }

    public long? Start { get; private set; }

    public long? End { get; private set; }

    public int Number { get; }

    public IReadOnlyCollection<IPartitionConsumer>? Consumers { get; private set; }

    public void SetOffsets(long start, long end)
    {
        Start = start;
        End = end;
    }

    /// <summary>
    /// Creates the list even for a null consumer, so AddConsumer(null) turns Consumers from null
    /// into an empty collection.
    /// </summary>
    public void AddConsumer(PartitionConsumer? consumer)
    {
        if (Consumers is null)
        {
            Consumers = new List<PartitionConsumer>();
        }

        if (consumer is null)
        {
            return;
        }

        (Consumers as List<PartitionConsumer>)!.Add(consumer);
    }

    public override string ToString()
    {
        // Unset offsets print as 0.
        return $"Partition {Number} (Start: {Start ?? 0} End: {End ?? 0}) Consumers: {Consumers?.Count ?? 0}";
    }

    /// <summary>
    /// Returns the consumer with the largest End minus Offset, skipping null offsets; on a tie the
    /// earlier consumer is kept. Example: End 100 with offsets 40 and 70 gives 60 and 30, so the
    /// consumer at 40 wins. Returns null when offsets or consumers are unset.
    /// </summary>
    public IPartitionConsumer? GetUnconsumed()
    {
        if (Consumers == null || Consumers.Count == 0 || End == null || Start == null)
        {
            return null;
        }

        IPartitionConsumer? result = null;
        foreach (var item in Consumers)
        {
            if (item.Offset is null)
            {
                continue;
            }

            var unconsumed = End.Value - item.Offset.Value;
            if (result is { Offset: not null } && (unconsumed <= End.Value - result.Offset))
            {
                continue;
            }

            result = item;
        }

        return result;
    }
}
