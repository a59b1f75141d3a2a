/*
 * Describes one queue migration step. It is ordered by Order, and ExecuteAsync receives the
 * metadata of the previous step and returns its own.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IQueueMigration
{
    int Order { get; }
    string Name { get; }
    bool RequireLock { get; }

    IDisposable ToDisposeWhenDone { get; set; }

    Task<QueueMigrationMetadata> ExecuteAsync(MessageQueueTopicSettings messageQueueSettings, QueueMigrationMetadata previousData, IMessageBox messageBox, IAdmin admin, CancellationToken cancellationToken);
}
