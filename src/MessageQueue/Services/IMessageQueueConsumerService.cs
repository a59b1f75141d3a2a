/*
 * Declares the delegate shapes used to start consuming and to handle each envelope, plus the
 * service that handles an envelope and builds the job context for it.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Threads;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

public delegate Task ConsumeStartDelegate(IMessageQueueConsumerContext messageQueueConsumerContext, ILogger logger, CancellationToken cancellationToken);
/// <summary>
/// The handler receives the consumer service itself as a parameter, next to the consumer, context,
/// correlation id provider, thread language service, logger and token.
/// </summary>
public delegate Task ConsumerDelegate(IEnvelope envelope, IMessageQueueConsumerContext messageQueueConsumerContext, IConsumer consumer, IXCorrelationIdProvider correlationIdProvider, IMessageQueueConsumerService messageQueueConsumerService, 
	IThreadLanguageService threadLanguageService, ILogger logger, CancellationToken cancellationToken);

public interface IMessageQueueConsumerService
{
	Task<bool> Handle(IEnvelope envelope, CancellationToken cancellationToken);
	IMessageConsumeJobContext BuildMessageConsumeJobContext(IEnvelope envelope);
}
