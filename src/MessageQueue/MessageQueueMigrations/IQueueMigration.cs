/*
 * Describes a queue migration by its order, name and service scope.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations;

public interface IQueueMigration
{
	int Order { get; }
	string Name { get; }

	IServiceScope? MigrationScope { get; set; }
}
