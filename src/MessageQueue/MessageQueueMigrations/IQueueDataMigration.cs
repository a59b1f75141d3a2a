/*
 * Queue data migration with a Guid lock id and a settable cache database and migration tracker.
 * ExecuteAsync takes topic settings, previous migration metadata, both message boxes and an admin
 * client, and returns new metadata.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;

namespace Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations;

public interface IQueueDataMigration : IQueueMigration
{
    Guid LockId { get; }
    ICacheDatabase? CacheDatabase { get; set; }
    ICacheHashSet? MigrationTracker { get; set; }
    Task<QueueMigrationMetadata> ExecuteAsync(MessageQueueTopicSettings messageQueueSettings, QueueMigrationMetadata previousData,
                                              IMessageBox messageBox, MigrationMessageBox migrationMessageBox,
                                              IAdmin admin, CancellationToken cancellationToken);
}
