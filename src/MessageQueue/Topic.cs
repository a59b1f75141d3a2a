/*
 * Represents a topic with its partitions and finds the one partition and consumer pair with the
 * most unconsumed messages.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class Topic : ITopic
{
    public Topic(string name, IReadOnlyCollection<IPartition> partitions)
    {
        Name = name;
        Partitions = partitions;
    }

    public string Name { get; }

    public IReadOnlyCollection<IPartition> Partitions { get; }

    public override string ToString()
    {
        return $"{Name} ({Partitions.Count})";
    }

    /// <summary>
    /// Returns an empty UnconsumedInfo when no partition has both offsets or no consumer qualifies.
    /// </summary>
    public ITopic.UnconsumedInfo GetMaxUnconsumed()
    {
        var unconsumedInfo = new ITopic.UnconsumedInfo();
        if (Partitions is not { Count: > 0 })
        {
            return unconsumedInfo;
        }

        foreach (var item in Partitions)
        {
            if (item.Start == null || item.End == null)
            {
                continue;
            }

            // For each consumer, every partition is rescanned to check whether that consumer name
            // has an offset anywhere. A name with no offset on any partition is skipped.
            foreach (var consumer in item.Consumers)
            {
                // The consumer has not been set correctly, ignore it.
                if (consumer.Offset == null &&
                    Partitions.SelectMany(i => i.Consumers)
                        .Where(i => i.ConsumerName == consumer.ConsumerName)
                        .All(i => i.Offset == null))
                {
                    continue;
                }

                // A null offset on this partition counts from Start when the name has an offset
                // elsewhere. Example: Start 10 and End 50 give 40 for a null offset and 5 for
                // offset 45.
                var unconsumed = item.End.Value - (consumer.Offset ?? item.Start.Value);
                // Only a strictly larger count replaces the current pick, so on a tie the first
                // one found is kept.
                if (unconsumedInfo.Unconsumed != null && unconsumed <= unconsumedInfo.Unconsumed)
                {
                    continue;
                }

                unconsumedInfo = new ITopic.UnconsumedInfo(item, consumer, unconsumed);
            }
        }

        return unconsumedInfo;
    }
}
