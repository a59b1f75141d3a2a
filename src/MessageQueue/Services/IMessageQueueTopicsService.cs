/*
 * Declares a topic service that groups topics for subscription or partition assignment, wraps
 * consumption in middleware, and reports queue migration progress through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

public interface IMessageQueueTopicsService
{
	Guid SharedMigrationLockId { get;}
	
	/// <summary>
	/// Returns a sequence of topic-name groups rather than one flat list; GetAssignmentTopics
	/// groups partition assignments the same way.
	/// </summary>
	IEnumerable<IReadOnlyCollection<string>> GetSubscriptionTopics(IReadOnlyCollection<ITopic> topics);
	
	IEnumerable<IReadOnlyCollection<AssignPartition>> GetAssignmentTopics(IReadOnlyCollection<ITopic> topics);
	
	Task Start(
		CancellationToken cancellationToken);
	
	Task ConsumeStartMiddleware(
		IMessageQueueConsumerContext messageQueueConsumerContext);
	
	/// <summary>
	/// Receives the ConsumerDelegate to invoke for the envelope, together with the consumer and its
	/// context.
	/// </summary>
	Task ConsumeMiddleware(IEnvelope envelope, 
		IMessageQueueConsumerContext messageQueueConsumerContext,
		IConsumer consumer, 
		ConsumerDelegate consumerDelegate, 
		CancellationToken cancellationToken);
	
	/// <summary>
	/// Critical migrations and all migrations have separate completion callbacks, and only the
	/// latter takes an optional exception.
	/// </summary>
	Task CriticalMigrationsFinishedAsync(CancellationToken cancellationToken);
	
	Task MigrationsFinishedAsync(Exception? ex, CancellationToken cancellationToken);
	
	Task MigrationDone(IQueueMigration migration,
		Exception? ex,
		CancellationToken cancellationToken);
	
	Task<IMessageQueueSettings> StartMigrationAsync(CancellationToken cancellationToken);
	

	IEnumerable<string> GetTopics();
}
