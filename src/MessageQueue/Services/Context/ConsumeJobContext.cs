using Weltetor.Wildcat.Shared.MessageQueue.Clients;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services.Context;

/// <summary>
/// One consumed envelope on its way to a worker task, with the consumer that commits it and the
/// tokens the worker sets for the job.
/// </summary>
public class ConsumeJobContext
{
    private readonly IEnvelope _envelope;

    public ConsumeJobContext(MessageQueueConsumerContext messageQueueConsumerContext, IConsumer consumer, IEnvelope envelope)
    {
        MessageQueueConsumerContext = messageQueueConsumerContext;
        Consumer = consumer;
        _envelope = envelope;
    }

    public MessageQueueConsumerContext MessageQueueConsumerContext { get; }

    public IConsumer Consumer { get; }

    public CancellationToken CancellationToken { get; set; }

    public CancellationToken TimeoutCancellationToken { get; set; }

    /// <summary>
    /// The consumer has already stripped the topic prefix from the envelope it handed over.
    /// </summary>
    public IEnvelope GetEnvelope(string topicPrefix) => _envelope;
}
