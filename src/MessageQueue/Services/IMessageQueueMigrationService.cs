/*
 * Coordinates queue migrations for a host. It builds migration objects from types and gives each
 * migration its own message box. It reports progress for each migration, for the critical set and
 * for the whole run. It also exposes lock ids and the application-wide cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

public interface IMessageQueueMigrationService
{
    CancellationToken ApplicationCancellationToken { get; }
    Guid SharedMigrationLockId { get; }
    Guid SharedDataMigrationLockId { get; }

    IMessageBox BuildMigrationMessageBox(IQueueMigration migration);
    IEnumerable<IQueueMigration> BuildMigrations(List<Type> types);

    /// <summary>
    /// The default implementation runs synchronously. It enumerates BuildMigrations once and
    /// returns a completed task, so implementers can override it with a truly asynchronous build.
    /// </summary>
    Task<IReadOnlyList<IQueueMigration>> BuildMigrationsAsync(List<Type> types, CancellationToken cancellationToken = default)
    {
        var result = new List<IQueueMigration>();
        foreach (var migration in BuildMigrations(types))
        {
            // Types that BuildMigrations could not turn into a migration come back as null and are
            // dropped here, so callers see only real migrations.
            if (migration is null) { continue; }
            result.Add(migration);
        }

        return Task.FromResult<IReadOnlyList<IQueueMigration>>(result);
    }

    Task CriticalMigrationsFinishedAsync(CancellationToken cancellationToken);
    Task MigrationsFinishedAsync(Exception? ex, CancellationToken cancellationToken);
    Task MigrationDone(IQueueMigration migration, Exception? ex, CancellationToken cancellationToken);
    Task<IMessageQueueSettings> StartMigrationAsync(CancellationToken cancellationToken);
}
