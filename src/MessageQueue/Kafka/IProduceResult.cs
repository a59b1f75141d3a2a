/*
 * Disposable set of delivery results keyed by envelope id, with an indexer that can return null,
 * overall success and a failed-result accessor.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

public interface IProduceResult : IEnumerable<KeyValuePair<Guid, IDeliveryResult>>, IDisposable
{
    bool Successful { get; }
    IDeliveryResult? this[Guid envelopeId] { get; }
    IDeliveryResult GetFailed();
}
