namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

/// <summary>
/// Optional capability exposed by <see cref="IConsumer"/> implementations that observe
/// rebalance-driven partition revocation (e.g. <c>IncrementalCooperativeConsumer</c>).
/// Consumers consult this in their batch flush path to skip envelopes whose partition
/// has been taken back by the rebalance — the new partition owner will re-process from
/// the last committed offset, and the local commit would no-op as "invalid state" while
/// still bumping per-message retry counters.
///
/// Cast (don't inject) from a consumer that may use either flavour:
/// <code>
///   if (offsetHolder is IPartitionRevocationSource src)
///   { src.PartitionRevoked += OnPartitionRevoked; }
/// </code>
/// Subscribe symmetrically with <c>-=</c> in Dispose.
/// </summary>
public interface IPartitionRevocationSource
{
    /// <summary>
    /// Raised synchronously inside the Confluent revoke handler before <c>Seek</c>
    /// resolves <c>ConsumeException.Position</c>. Argument shape matches the
    /// <c>(topic, partition)</c> tuple the dispatcher uses to key
    /// <c>IMessageQueueConsumerContext.ConsumeTopics</c>.
    /// </summary>
    event Action<string, int>? PartitionRevoked;
}
