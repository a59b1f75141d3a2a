/*
 * Disposable consumer with a Guid id; it consumes envelopes, takes explicit partition assignments
 * or topic subscriptions, and commits envelopes.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

public interface IConsumer : IDisposable
{
    Guid Id { get; }
    IEnvelope Consume(CancellationToken cancelationToken);
    void SetAssign(IReadOnlyCollection<AssignPartition> partitions);
    void SetSubscription(IEnumerable<string> topics);
    void Commit(IEnvelope envelope);
}
