/*
 * Creates new consumers, optionally storing offsets, along with producers and admins, or returns
 * pooled producers, optionally chosen by ordering key.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Clients;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueFactory
{
    IConsumer CreateNewConsumer();
    IConsumer CreateNewConsumer(bool storeOffsets);
    IProducer CreateNewProducer();
    IAdmin CreateNewAdmin();
    IProducer GetPooledProducer();
    IProducer GetPooledProducer(string orderingKey);
}
