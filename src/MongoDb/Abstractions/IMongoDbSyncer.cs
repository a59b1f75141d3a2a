/*
 * Disposable syncer that takes archive models, in several collection shapes, or delete requests
 * for synchronization, and can run a full sync for all models or for one model type. It reports
 * its queue length and whether it is idle, and lets callers wait until it becomes idle.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbSyncer : IDisposable
{
    public long QueueLength { get; }

    public bool IsIdle { get; }

    public ValueTask SynchronizeArchiveModelsAsync(IEnumerable<IArchivable> archiveModels, CancellationToken cancellationToken);

    public ValueTask SynchronizeArchiveModelsAsync(IReadOnlyCollection<ILazyLoadedArchivable> archiveModels, CancellationToken cancellationToken);

    public ValueTask SynchronizeArchiveModelsAsync(IReadOnlyCollection<IArchiveModel> archiveModels, bool forceWait, CancellationToken cancellationToken);

    public ValueTask SynchronizeDeleteAsync(IReadOnlyCollection<Migrations.MongoDbSyncDelete> mongoDbSyncDeletes, bool forceWait, CancellationToken cancellationToken);

    public ValueTask SynchronizeAllAsync(CancellationToken cancellationToken);

    public ValueTask SynchronizeAllAsync<T>(CancellationToken cancellationToken) where T : IArchiveModel;

    public ValueTask WaitForIdleAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Blocking version of WaitForIdleAsync: it returns void instead of a ValueTask, so it holds
    /// the calling thread while it waits.
    /// </summary>
    public void WaitForIdle(CancellationToken cancellationToken);
}
