/*
 * Supplies archive models for syncing: all models for a sync context, one by id, the last sync
 * time, a full-sync flag and a completion mark; LockId identifies its lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbAchiveModelProvider<T>
    where T : IArchiveModel
{
    Guid LockId { get; }
    Task<IEnumerable<T>> SyncGetAllAsync(MongoDbSyncContext<T> mongoDbSyncContext, CancellationToken cancellationToken);
    Task<T?> GetFirstAsync(Guid id, CancellationToken cancellationToken);
    
    Task<DateTime?> GetSyncTimeAsync(CancellationToken cancellationToken);
    
    Task<bool> GetIsFullSyncAsync(CancellationToken cancellationToken);
    
    Task MarkAsCompletedAsync(CancellationToken cancellationToken);
}
