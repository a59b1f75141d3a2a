/*
 * Queues MongoDB writes and deletes from callers into a bounded channel and commits them on one
 * background worker, in per-type transactions. The public sync and wait methods start the worker
 * on first use through CheckRun, which builds one record per writable registered archive model
 * type; each record holds a reflected, closed SyncModels method and a queue of pending items. The
 * worker moves each channel batch into those record queues, then Commit calls SyncModels
 * repeatedly until every queue is empty, retrying retryable MongoDB errors. _queueLength counts
 * items from the time they are queued until their transaction is saved, and together with _isIdle
 * it tells WaitForIdle callers when the queued work has been written. SynchronizeAllAsync pages
 * all models from a provider through this same queue, waits for idle, and can then delete
 * documents older than the sync time.
 */
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Channels;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations
{
    /// <summary>
    /// The static fields are shared by every instance in the process, so changing them, including
    /// the automatic shrink of MAX_COMMIT_SIZE in SyncModels, affects all syncers.
    /// </summary>
    public class MongoDbSyncer : IMongoDbSyncer
    {
        /// <summary>
        /// Commit counts failed attempts per record, and rethrows when the count reaches this
        /// value; with 5, SyncModels runs at most five times for a record before the error reaches
        /// the worker.
        /// </summary>
        public static int MAX_RETRY_COUNT = 5;
        /// <summary>
        /// Same limit, used instead of MAX_RETRY_COUNT when the retryable error is a transaction
        /// abort, so such errors get up to ten attempts.
        /// </summary>
        public static int MAX_TRANSACTION_ABORTED_RETRIES = 10;
        /// <summary>
        /// Do not insert too many syncable archive models in a single transaction.
        /// </summary>
        public static int MAX_COMMIT_SIZE = 1000;
        /// <summary>
        /// Do not insert syncable archive models for greater then 3 seconds in a single transaction.
        /// </summary>
        public static TimeSpan MAX_COMMIT_TIME = TimeSpan.FromSeconds(3);
        /// <summary>
        /// If the queue is not empty then this is the delay between queue depth reports.
        /// </summary>
        public static TimeSpan QUEUE_REPORT_LOG_DELAY = TimeSpan.FromMinutes(1);
        /// <summary>
        /// If not null, the function is called with the service provider, the dropped items and cancellation token instead of logging the drop.
        /// </summary>
        public static Func<IServiceProvider, IReadOnlyCollection<IMongoDbSyncable>, CancellationToken, Task>? OnDropped = null;
        /// <summary>
        /// Contains bounded mongodb syncable items.
        /// </summary>
        protected readonly Channel<IReadOnlyCollection<IMongoDbSyncable>> _channel;
        /// <summary>
        /// Opens the connections used by SyncModels and BuildRecord and supplies the model register
        /// that BuildRecord reads.
        /// </summary>
        protected readonly IMongoDbManager _mongoDBManager;
        /// <summary>
        /// The logger.
        /// </summary>
        protected readonly global::Serilog.ILogger _logger;
        /// <summary>
        /// The archive registration information.
        /// </summary>
        protected readonly Dictionary<Type, ArchiveSyncerRecord> _records;
        /// <summary>
        /// Used to cancel the MongoDbSyncer queue thread.
        /// </summary>
        protected readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The service provider for constructing scoped provider within the syncer lazy load function.
        /// </summary>
        protected readonly IServiceProvider? _serviceProvider;
        /// <summary>
        /// Set to the item count after each commit pass and batch; null when no IMetricsManager is
        /// registered, so every update is skipped through the null-conditional calls.
        /// </summary>
        protected readonly IGauge? _queueSize;
        /// <summary>
        /// Increased once for each worker batch that ends in an exception other than cancellation;
        /// null without metrics.
        /// </summary>
        protected readonly ICounter? _failCount;
        /// <summary>
        /// The settings.
        /// </summary>
        protected IMongoDbSettings _mongoDBSettings;
        /// <summary>
        /// The number of items queued in the channel.
        /// </summary>
        protected long _queueLength;
        /// <summary>
        /// The number of tasks waiting for completion.
        /// </summary>
        protected long _waiters;
        /// <summary>
        /// Flag indicating object disposed state.
        /// </summary>
        protected bool _disposedValue;
        /// <summary>
        /// Reference to the queue processing task thread.
        /// </summary>
        protected Task? _runner;
        /// <summary>
        /// Flag indicating the syncer process is consuming items.
        /// </summary>
        protected volatile bool _isAlive;
        /// <summary>
        /// Flag indicating the syncer process is idle.
        /// </summary>
        protected volatile bool _isIdle;
        /// <summary>
        /// Lock used to ensure the runner process starts only once.
        /// </summary>
        private readonly object _startLock = new();
        /// <summary>
        /// The most recent mongodb syncer error.
        /// </summary>
        protected Exception? _lastException;
        /// <summary>
        /// SyncFunction is SyncModels closed over Type.Type; Data is filled by the worker and
        /// drained by SyncFunction; Type.SyncFlags is read and reset by the generic full sync.
        /// </summary>
        protected record ArchiveSyncerRecord(MongoDbTypeRegistration Type, MethodInfo SyncFunction, Queue<IMongoDbSyncable> Data);
        /// <summary>
        /// Constructs an instance of the mongodb syncer.
        /// </summary>
        /// <param name="mongoDBManager"></param>
        /// <param name="mongoDBSettings"></param>
        /// <param name="logger"></param>
        public MongoDbSyncer(IMongoDbManager mongoDBManager, IMongoDbSettings mongoDBSettings, Serilog.ILogger logger)
        {
            _mongoDBSettings = mongoDBSettings;
            _queueLength = 0;
            _mongoDBManager = mongoDBManager;
            _logger = logger.ForContext<MongoDbSyncer>();
            // Capacity counts batches, not items; Math.Max keeps it at least 1, so a setting of 0
            // gives capacity 1. Wait mode makes TryWrite fail when full instead of dropping
            // anything, which leaves the full-queue decision to WriteToQueueAsync, and
            // SingleReader matches the single worker.
            _channel = Channel.CreateBounded<IReadOnlyCollection<IMongoDbSyncable>>(new BoundedChannelOptions(Math.Max(1, mongoDBSettings.SyncerBoundedChannelMaxCapacity))
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true
            });
            _cancellationTokenSource = new CancellationTokenSource();
            // Stays empty until CheckRun calls BuildRecord, which is why each Synchronize method
            // calls CheckRun before checking types against it.
            _records = new Dictionary<Type, ArchiveSyncerRecord>();
            // Set by CheckRun and cleared by the runner's continuation when the worker ends.
            _runner = null;
        }

        /// <summary>
        /// Constructs the syncer from the service provider, which it keeps for scoped providers,
        /// lazy loads and full syncs; the metrics are optional.
        /// </summary>
        public MongoDbSyncer(IServiceProvider serviceProvider)
            : this(serviceProvider.GetRequiredService<IMongoDbManager>(), serviceProvider.GetRequiredService<IMongoDbSettings>(), serviceProvider.GetRequiredService<Serilog.ILogger>())
        {
            _serviceProvider = serviceProvider;
            // GetService returns null when no metrics manager is registered, leaving both metrics
            // null.
            var metricsManager = serviceProvider.GetService<IMetricsManager>();
            _queueSize = metricsManager?.GetGauge("mongodb_syncer_queue");
            _failCount = metricsManager?.GetCounter("mongodb_syncer_failures");
        }

        /// <summary>
        /// Interlocked.Read keeps the 64-bit read atomic on 32-bit platforms.
        /// </summary>
        public long QueueLength => Interlocked.Read(ref _queueLength);

        /// <summary>
        /// True only after the worker finished a batch with nothing visible in the channel;
        /// WaitForIdle pairs it with QueueLength because it can be true while counted items are
        /// still on their way in.
        /// </summary>
        public bool IsIdle => _isIdle;

        /// <summary>
        /// Validates lazy items by the type they will load into, not by their own type; passes
        /// forceWait false, so the configured full-queue policy applies.
        /// </summary>
        public ValueTask SynchronizeArchiveModelsAsync(IReadOnlyCollection<ILazyLoadedArchivable> archiveModels, CancellationToken cancellationToken)
        {
            ObjectDisposedException.ThrowIf(_disposedValue, this);
            // Must precede the type check: before the first CheckRun, _records is empty and every
            // type would be rejected.
            CheckRun();
            foreach (var archiveModel in archiveModels)
            {
                // One unregistered item rejects the whole collection before anything is queued.
                if (_records.ContainsKey(archiveModel.GetLazyLoadedType()) == false)
                {
                    throw new ArgumentException($"Type {archiveModel.GetLazyLoadedType().Name} is not registered with mongodb.");
                }
            }
            return WriteToQueueAsync(archiveModels, false, cancellationToken);
        }

        /// <summary>
        /// Deletes are validated by their target Type; forceWait true makes a full queue block
        /// instead of following the drop or throw policy.
        /// </summary>
        public ValueTask SynchronizeDeleteAsync(IReadOnlyCollection<MongoDbSyncDelete> mongoDbSyncDeletes, bool forceWait, CancellationToken cancellationToken)
        {
            ObjectDisposedException.ThrowIf(_disposedValue, this);
            CheckRun();
            foreach (var archiveModel in mongoDbSyncDeletes)
            {
                if (_records.ContainsKey(archiveModel.Type) == false)
                {
                    throw new ArgumentException($"Type {archiveModel.Type.Name} is not registered with mongodb.");
                }
            }
            return WriteToQueueAsync(mongoDbSyncDeletes, forceWait, cancellationToken);
        }



        public ValueTask SynchronizeArchiveModelsAsync(IEnumerable<IArchivable> archiveModels, CancellationToken cancellationToken)
        {
            // Converts each archivable, skips null results, and materializes the list on the
            // caller's thread before queuing it with forceWait false.
            return SynchronizeArchiveModelsAsync([.. archiveModels.Select(i => i.CreateArchiveModel()).Where(i => i != null)!], false, cancellationToken);
        }

        public ValueTask SynchronizeArchiveModelsAsync(IReadOnlyCollection<IArchiveModel> archiveModels, bool forceWait, CancellationToken cancellationToken)
        {
            ObjectDisposedException.ThrowIf(_disposedValue, this);
            CheckRun();
            foreach (var archiveModel in archiveModels)
            {
                // The lookup uses the exact runtime type, so a subclass of a registered model type
                // is rejected unless it is registered itself.
                if (_records.ContainsKey(archiveModel.GetType()) == false)
                {
                    throw new ArgumentException($"Type {archiveModel.GetType().Name} is not registered with mongodb.");
                }
            }
            return WriteToQueueAsync(archiveModels, forceWait, cancellationToken);
        }

        public async ValueTask SynchronizeAllAsync(CancellationToken cancellationToken)
        {
            if (_serviceProvider == null)
                throw new ApplicationException($"{nameof(MongoDbSyncer)} is not dependency injected with {nameof(IServiceProvider)}");
            CheckRun();
            // GetMethods returns public methods only, and IsGenericMethod picks
            // SynchronizeAllAsync<T> over this non-generic overload.
            var method = GetType().GetMethods().FirstOrDefault(i => i.Name == nameof(SynchronizeAllAsync) && i.IsGenericMethod)!;
            foreach (var registration in _records.Values.Select(i => i.Type))
            {
                try
                {
                    // Records exist only for IArchiveModel types, so closing the method over a
                    // registration type meets its constraint; Invoke returns a boxed ValueTask
                    // that is unboxed and awaited.
                    await (ValueTask)method.MakeGenericMethod(registration.Type).Invoke(this, [cancellationToken])!;
                }
                catch (Exception ex)
                {
                    // Disposal or a TaskCanceledException stops the remaining types; any other
                    // exception is logged and the loop continues with the next type.
                    if (ex is ObjectDisposedException || ex is TaskCanceledException)
                    {
                        _logger.Error(ex, "SynchronizeAllAsync was cancelled {DtoName}", registration.Type.Name);
                        return;
                    }
                    _logger.Error(ex, "Error trying to mongodb fullsync {DtoName}", registration.Type.Name);
                }
            }
        }

        public async ValueTask SynchronizeAllAsync<T>(CancellationToken tokens) where T : IArchiveModel
        {
            _logger.Information("Checking MongoDB fullsync for {DtoName}", typeof(T).Name);
            // Linked so the full sync stops when either the caller's token or the syncer's own
            // source, cancelled by Dispose, is cancelled.
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, tokens);

            var cancellationToken = cancellationTokenSource.Token;
            if (_serviceProvider == null)
                throw new ApplicationException($"{nameof(MongoDbSyncer)} is not dependency injected with {nameof(IServiceProvider)}");

            CheckRun();
            // Default sync time of one day ago, used when the provider returns no sync time.
            var syncTime = DateTime.UtcNow.Subtract(TimeSpan.FromDays(1));

            using var serviceScope = _serviceProvider.CreateScope();
            // The provider comes from a new scope that lives until the method returns; with no
            // provider the type is skipped with a warning.
            var provider = serviceScope.ServiceProvider.GetService<IMongoDbAchiveModelProvider<T>>();
            if (provider == null)
            {
                _logger.Warning("No IMongoDbAchiveModelProvider found for type {DtoName}", typeof(T).Name);
                return;
            }
            // The sync time is written into each synced model's metadata and later serves as the
            // cutoff for deleting documents whose Modified is older.
            syncTime = (await provider.GetSyncTimeAsync(cancellationToken)) ?? syncTime;

            var lockManager = serviceScope.ServiceProvider.GetService<Weltetor.Wildcat.Shared.Services.Locking.ILockManager>()!;
            lockManager.RegisterLockName(provider.LockId, provider.GetType().Name, "Mongo Db Sync");
            // If another holder has the provider's lock, TryLockAsync returns an unsuccessful lock
            // and the sync is skipped with a warning.
            using (var @lock = await lockManager.TryLockAsync(provider.LockId, cancellationToken))
            {
                if (@lock.Successful == false)
                {
                    _logger.Warning("MongoDB SynchronizeAllAsync lock already taken for type {DtoName}", typeof(T).Name);
                    return;
                }
                var mongoDbSyncFlags = MongoDbSyncFlags.None;
                if (_records.TryGetValue(typeof(T), out var record))
                {
                    // The flags are taken from the shared registration and reset to None, so they
                    // apply to this run only; later full syncs see None unless they are set again.
                    mongoDbSyncFlags = record.Type.SyncFlags;
                    record.Type.SyncFlags = MongoDbSyncFlags.None;
                }
                // This connection serves reading and the final delete; the model writes themselves
                // go through the worker's own connections in SyncModels.
                using var pooledConnection = await serviceScope.ServiceProvider.GetService<IMongoDbManager>()!.OpenConnectionAsync(cancellationToken);
                var mongoDBCollection = await pooledConnection.GetCollectionAsync<T>(cancellationToken);
                var mongoDbSyncContext = new MongoDbSyncContext<T>(pooledConnection, mongoDBCollection, DateTime.UtcNow, mongoDbSyncFlags);
                int pagecount = 0;
                int syncCount = 0;
                // Repeats while the last page held items, so a null or empty page ends it; pages
                // of 1000, 1000 and 0 make three provider calls and a syncCount of 2000.
                do
                {
                    try
                    {
                        // Reset before each call so a null page or a failed call leaves 0 and ends
                        // the loop.
                        pagecount = 0;
                        var results = await provider.SyncGetAllAsync(mongoDbSyncContext, cancellationToken);
                        if (results != null)
                        {
                            // The selector runs while the collection expression is built, so
                            // SyncTime is set in each model's metadata and pagecount is counted
                            // before queuing; forceWait true makes a full queue block instead of
                            // dropping or throwing these pages.
                            await SynchronizeArchiveModelsAsync([.. results.Select(i =>
                            {
                                var archiveMetadata = mongoDBCollection.GetArchiveMetadata(i);
                                if (archiveMetadata.Data.ContainsKey(nameof(IArchiveModel.SyncTime)))
                                    archiveMetadata.Data[nameof(IArchiveModel.SyncTime)] = syncTime;
                                else
                                    archiveMetadata.Data.TryAdd((nameof(IArchiveModel.SyncTime)), syncTime);

                                ++pagecount;
                                return i;
                            })], true, cancellationToken);
                            // Advances the context's page number by one and its total by this
                            // page's count.
                            mongoDbSyncContext.Update(mongoDbSyncContext.Nth + 1, mongoDbSyncContext.Total + pagecount);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Both branches rethrow; only exceptions other than disposal and task
                        // cancellation are logged first.
                        if (ex is ObjectDisposedException || ex is TaskCanceledException) throw;
                        _logger.Error(ex, "Error in SynchronizeAllAsync for {DtoName}", typeof(T).Name);
                        throw;
                    }
                    finally
                    {
                        syncCount += pagecount;
                    }
                }
                while (pagecount > 0);
                // With nothing synced, there is no wait, no delete and no MarkAsCompletedAsync
                // call.
                if (syncCount > 0)
                {
                    _logger.Information("MongoDb {DtoName} sync count: {SyncCount} waiting for commit queue {QueueLength}", typeof(T).Name, syncCount, QueueLength);
                    // Waits until the worker has saved the whole queue, including other callers'
                    // items, so the pages written above are committed before the delete and the
                    // completion mark.
                    await WaitForIdleAsync(cancellationToken);
                    long deletedCount = 0;
                    // Stale documents are deleted only when the provider reports a full sync, in a
                    // transaction of their own on this method's connection.
                    if (await provider.GetIsFullSyncAsync(cancellationToken))
                    {
                        pooledConnection.StartTransaction();
                        deletedCount = await mongoDBCollection.DeleteAsync(i => i.ArchiveMetadata.Modified < syncTime, cancellationToken);
                        await pooledConnection.SaveChangesAsync(cancellationToken);
                    }
                    await provider.MarkAsCompletedAsync(cancellationToken);
                    _logger.Information("MongoDb {DtoName} sync updated: {SyncCount} objects and deleted {DeletedCount} objects", typeof(T).Name, syncCount, deletedCount);
                }
            }
        }

        public async ValueTask WaitForIdleAsync(CancellationToken cancellationToken)
        {
            try
            {
                CheckRun();
                // _waiters is used only in the progress log below.
                Interlocked.Increment(ref _waiters);

                var sw = Stopwatch.StartNew();
                int nth = 0;
                // The worker's finally can set _isIdle back to true after a writer cleared it but
                // before its batch reaches the channel; the QueueLength check keeps waiting until
                // the counted items are saved.
                while (IsIdle == false || QueueLength > 0)
                {
                    // The delay grows by 1 ms per poll up to 100 ms, so the first 100 polls take
                    // about 5050 ms, and each later poll 100 ms; cancellation throws from
                    // Task.Delay.
                    await Task.Delay(Math.Min(++nth, 100), cancellationToken);
                    // While the wait continues, progress is logged once per
                    // QUEUE_REPORT_LOG_DELAY.
                    if (sw.Elapsed >= QUEUE_REPORT_LOG_DELAY)
                    {
                        _logger.Information("MongoDb syncer waiting for idle: {Waiters} waiters, {QueueLength} in queue", Interlocked.Read(ref _waiters), QueueLength);
                        sw.Restart();
                    }
                }
            }
            finally
            {
                // Runs on every exit, including cancellation, so the waiter count is restored.
                Interlocked.Decrement(ref _waiters);
            }
        }

        /// <summary>
        /// Blocking version of WaitForIdleAsync with the same polling schedule; Dispose calls it
        /// with no token, so disposal blocks until the queue is drained.
        /// </summary>
        public void WaitForIdle(CancellationToken cancellationToken)
        {
            try
            {
                CheckRun();
                Interlocked.Increment(ref _waiters);
                var sw = Stopwatch.StartNew();
                int nth = 0;
                while (IsIdle == false || QueueLength > 0)
                {
                    // Cancellation is checked before each sleep, because Thread.Sleep cannot
                    // observe the token.
                    cancellationToken.ThrowIfCancellationRequested();
                    Thread.Sleep(Math.Min(++nth, 100));
                    if (sw.Elapsed >= QUEUE_REPORT_LOG_DELAY)
                    {
                        _logger.Information("MongoDb syncer waiting for idle: {Waiters} waiters, {QueueLength} in queue", Interlocked.Read(ref _waiters), QueueLength);
                        sw.Restart();
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref _waiters);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the last error recorded by the worker and clears it, so the same error is
        /// reported once; a later call returns null unless the worker records another error in
        /// between.
        /// </summary>
        public Exception? GetLastException()
        {
            var lastException = _lastException;
            _lastException = null;
            return lastException;
        }

        /// <summary>
        /// Drop or queue archivable items.
        /// </summary>
        /// <param name="archiveModels"></param>
        /// <returns></returns>
        protected virtual async ValueTask WriteToQueueAsync(IReadOnlyCollection<IMongoDbSyncable> archiveModels, bool forceWait, CancellationToken cancellationToken)
        {
            // Cleared before the count is added, so a waiter never sees idle while this batch is
            // counted but not yet in the channel.
            _isIdle = false;
            // QueueLength counts individual items, not batches. It is added before the write,
            // so the worker never subtracts a batch that is not yet counted.
            Interlocked.Add(ref _queueLength, archiveModels.Count);
            try
            {
                // TryWrite succeeds at once when the channel has room; otherwise the loop applies
                // forceWait or the configured policy.
                while (!_channel.Writer.TryWrite(archiveModels))
                {
                    if (forceWait || _mongoDBSettings.SyncerPolicy == SyncerFullPolicy.Wait)
                    {
                        // WaitToWriteAsync completes once space frees up, then TryWrite is tried
                        // again; a false result is logged and the loop tries again.
                        if (await _channel.Writer.WaitToWriteAsync(cancellationToken) == false)
                        {
                            _logger.Warning("Excessive waiting in SynchronizeArchiveModelsAsync trying to sync.");
                        }
                    }
                    else
                    {
                        // Throw policy: the exception passes through the catch below, which takes
                        // the count back off.
                        if (_mongoDBSettings.SyncerPolicy == SyncerFullPolicy.Throw)
                        {
                            throw new MongoDbException("MongoDb syncer queue full.");
                        }
                        // With OnDropped set, the batch is handed to it instead of being logged;
                        // either way, the loop ends without queuing the batch.
                        if (OnDropped != null)
                        {
                            await OnDropped(_serviceProvider!, archiveModels, cancellationToken);
                            break;
                        }
                        _logger.Warning("MongoDb Sync: Dropping {Count} archive models", archiveModels.Count);
                        break;
                    }
                }
            }
            catch
            {
                // Any failure here, whether cancellation during the wait, the Throw policy or an
                // OnDropped error, removes the count added above.
                Interlocked.Add(ref _queueLength, -archiveModels.Count);
                throw;
            }
        }

        /// <summary>
        /// The worker task that syncs archive models.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected virtual async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            _logger.Information("MongoDB syncer task started.");
            // The worker begins idle; it is cleared per batch and recomputed in the finally below.
            _isIdle = true;

            _queueSize?.Set(0);
            // ReadAllAsync waits for batches; cancellation of the token ends the loop by an
            // exception, after which the continuation in CheckRun clears _isAlive.
            await foreach (var archiveModels in _channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
            {
                _isIdle = false;
                // Created on the first lazy item that needs it, shared by the rest of the batch
                // and disposed in the finally.
                IServiceScope? serviceScope = null;
                // Some syncable archive models are lazy loaded, move these to their appropriate lists.
                try
                {
                    // Grouping by runtime type gives plain archive models their record key; lazy
                    // items and deletes look up their record by their own target types instead.
                    foreach (var typeGroup in archiveModels.GroupBy(i => i.GetType(), i => i))
                    {
                        foreach (var model in typeGroup)
                        {
                            if (model is ILazyLoadedArchivable lazyLoadedArchivable)
                            {
                                try
                                {
                                    // Lazy items whose load type has no record are skipped; loaded
                                    // models go to the load type's queue, and only archive models
                                    // and deletes are accepted.
                                    if (_records.TryGetValue(lazyLoadedArchivable.GetLazyLoadedType(), out var lazyRecord))
                                    {
                                        serviceScope ??= _serviceProvider!.CreateScope();
                                        var loadedModels = await lazyLoadedArchivable.GetLazyLoadedAsync(serviceScope, cancellationToken);
                                        if (loadedModels != null)
                                        {
                                            foreach (var loadedModel in loadedModels)
                                            {
                                                if (loadedModel != null)
                                                {
                                                    if (loadedModel is IArchiveModel or MongoDbSyncDelete)
                                                    {
                                                        lazyRecord.Data.Enqueue(loadedModel);
                                                    }
                                                    else
                                                    {
                                                        _logger.Error("Unexpected lazy loaded model type: {ModelType}", loadedModel.GetType().Name);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                                catch (Exception ex)
                                {
                                    // A failed lazy load skips only that item; the rest of the
                                    // batch is still sorted and committed.
                                    _logger.Error(ex, "Error trying to lazyload {DtoName}", model.GetType().Name);
                                    continue;
                                }
                            }
                            else if (model is IArchiveModel)
                            {
                                if (_records.TryGetValue(typeGroup.Key, out var record))
                                {
                                    record.Data.Enqueue(model);
                                }
                                continue;
                            }
                            else if (model is MongoDbSyncDelete mongoDbSyncDelete)
                            {
                                if (_records.TryGetValue(mongoDbSyncDelete.Type, out var record))
                                {
                                    record.Data.Enqueue(model);
                                }
                                continue;
                            }
                            // Reached only by items that are neither lazy, archive models nor
                            // deletes.
                            _logger.Warning("MongoDB Syncer: {DtoName} is not an IArchiveModel", model.GetType().Name);
                        }
                    }
                    // Commits all pending record queues, including items put back after an earlier
                    // failed batch, not just this batch's items.
                    await Commit(cancellationToken).ConfigureAwait(false);
                    // When the count is nonzero but no batch is waiting and all record queues are
                    // empty, nothing is left to subtract it, so it is reset to zero; a dropped
                    // batch of 20, for example, stays counted until this reset.
                    if (Interlocked.Read(ref _queueLength) != 0 && _channel.Reader.TryPeek(out var _) == false && _records.SelectMany(i => i.Value.Data).Any() == false)
                    {
                        Interlocked.Exchange(ref _queueLength, 0);
                        _queueSize?.Set(0);
                    }
                    else
                    {
                        _queueSize?.Set(Interlocked.Read(ref _queueLength));
                    }
                    // After the worker's token is cancelled, this throws into the catch below,
                    // which ends the loop.
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the worker only after disposal or cancellation of its own
                    // token; otherwise the loop moves on to the next batch.
                    if (_disposedValue || cancellationToken.IsCancellationRequested) break;
                    continue;
                }
                catch (Exception ex) when (ex.CheckMongoDbIsRetryableException() != null)
                {
                    _failCount?.Increase();
                    _lastException = ex;
                    RequeueStranded();
                    continue;
                }
                catch (Exception ex)
                {
                    _failCount?.Increase();
                    _lastException = ex;
                    _logger.Error(ex, "MongoDB syncer task.");
                    RequeueStranded();
                    continue;
                }
                finally
                {
                    serviceScope?.Dispose();
                    // The worker reports idle only when no further batch is visible in the
                    // channel.
                    _isIdle = _channel.Reader.TryPeek(out var _) == false;
                }
            }
            _logger.Information("MongoDB syncer task shutdown.");
        }

        /// <summary>
        /// Walk the records and make sync batches.
        /// </summary>
        /// <returns></returns>
        protected virtual async Task Commit(CancellationToken cancellationToken)
        {
            try
            {
                // Each pass gives every non-empty record one SyncModels call, one transaction
                // capped by size and time, so the loop runs until all queues are empty; 2500 items
                // at size 1000 take passes of 1000, 1000 and 500.
                while (_records.Where(i => i.Value.Data.Count > 0).Any())
                {
                    foreach (var j in _records.Select(i => i.Value).Where(i => i.Data.Count > 0))
                    {
                        var retryCount = 0;
                        while (true)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            try
                            {
                                // The record's SyncFunction is invoked by reflection with its own
                                // queue and returns a Task, which is awaited.
                                await ((Task)j.SyncFunction.Invoke(this, [j.Data, cancellationToken])!).ConfigureAwait(false);
                                break;
                            }
                            catch (Exception ex) when (ex.CheckMongoDbIsRetryableException() != null)
                            {
                                // retryCount counts failed attempts for this record; with the
                                // transaction-abort limit of 10, the tenth failure rethrows.
                                var maxRetries = ex.IsTransactionAbortedException() ? MAX_TRANSACTION_ABORTED_RETRIES : MAX_RETRY_COUNT;
                                if (++retryCount >= maxRetries)
                                {
                                    _logger.Warning(ex, "MongoDB sync transaction failed {Count} times. Queued items will be retried on next sync batch.", retryCount);
                                    throw;
                                }
                                // Back-off of 100 ms per failed attempt, capped at 1000 ms: 100,
                                // 200, 300 and 400 ms before the fifth failure with
                                // MAX_RETRY_COUNT 5.
                                await Task.Delay(Math.Min(retryCount * 100, 1000), cancellationToken);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success and failure, so the gauge reflects items still counted after
                // this pass.
                _queueSize?.Set(QueueLength);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Set first, so Synchronize calls made during the wait below throw
                // ObjectDisposedException.
                _disposedValue = true;
                // Blocks, with no timeout, until the queue has been saved, and only then cancels
                // the worker.
                WaitForIdle(CancellationToken.None);
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }
        }

        protected void BuildRecord()
        {
            // Called by CheckRun on each worker start, so a restarted worker begins with new,
            // empty record queues.
            _records.Clear();
            // Opens one connection and disposes it at once, before the model register is read.
            using (_mongoDBManager.OpenConnection())
            {
            }
            // Read-only registrations get no record, and neither do types that are not
            // IArchiveModel, so the Synchronize checks reject both.
            var archiveablesTypes = _mongoDBManager.GetModelRegister().GetRegisteredTypes().Where(i => i.IsReadonly == false);
            foreach (var i in archiveablesTypes)
            {
                if (i.Type.IsAssignableTo(typeof(IArchiveModel)))
                {
                    // SyncModels is protected, so NonPublic is needed to find it; closing it over
                    // the registration type gives each record its own SyncFunction.
                    var syncModelsMethod = GetType().GetMethod(nameof(SyncModels), BindingFlags.NonPublic | BindingFlags.Instance)!;
                    // TryAdd keeps the first registration when a type appears twice.
                    _records.TryAdd(i.Type, new ArchiveSyncerRecord(i, syncModelsMethod.MakeGenericMethod(i.Type), new Queue<IMongoDbSyncable>()));
                }
            }
        }

        /// <summary>
        /// Commit archive models.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected virtual async Task SyncModels<T>(Queue<IMongoDbSyncable> values, CancellationToken cancellationToken) where T : IArchiveModel
        {
            // One call is one transaction: items are dequeued one at a time and applied until the
            // save condition below holds; 2500 queued at commit size 1000 saves 1000 and leaves
            // 1500 for Commit's next pass.
            if (values.Count > 0)
            {
                var sw = Stopwatch.StartNew();
                var list = new List<IMongoDbSyncable>();
                using var mongoDBConnection = await _mongoDBManager.OpenConnectionAsync(cancellationToken);
                var mongoDBCollection = await mongoDBConnection.GetCollectionAsync<T>(cancellationToken);
                mongoDBConnection.StartTransaction();
                while (true)
                {
                    if (!values.TryDequeue(out var j))
                        break;
                    list!.Add(j);
                    try
                    {
                        if (j is MongoDbSyncDelete mongoDbSyncDelete)
                        {
                            // A delete removes the document with the matching Id from this type's
                            // collection.
                            await mongoDBCollection.DeleteAsync(i => i.Id == mongoDbSyncDelete.Id, cancellationToken).ConfigureAwait(false);
                        }
                        else
                        {
                            await mongoDBCollection.SynchronizeAsync((T)j, cancellationToken).ConfigureAwait(false);
                        }
                        // Saves when the queue is empty, the transaction holds the commit size, or
                        // MAX_COMMIT_TIME has passed; 400 items taking 3.1 seconds are saved as
                        // one transaction of 400.
                        if (values.Count == 0 || list.Count >= GetMaxCommitSize() || sw.Elapsed > MAX_COMMIT_TIME)
                        {
                            await mongoDBConnection.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                            // The count is reduced only after the save has succeeded, so
                            // WaitForIdle keeps waiting for items still in an open transaction.
                            Interlocked.Add(ref _queueLength, -list.Count);
                            break;
                        }
                        continue;
                    }
                    catch (Exception ex)
                    {
                        var errorCode = ex.CheckMongoDbIsRetryableException();
                        if (errorCode != null)
                        {
                            if (errorCode == MongoDbErrorCodes.TransactionTooLarge)
                            {
                                // Shrinks the shared cap to one below the current effective size:
                                // with a setting of 500 and a cap of 1000, the new cap is 499,
                                // never below 1.
                                MAX_COMMIT_SIZE = Math.Max(1, GetMaxCommitSize() - 1);
                                _logger.Warning("TransactionTooLarge error occurred, reducing max commit size {MaxCommitSize}", MAX_COMMIT_SIZE);
                            }
                            _logger.Warning(ex, "MongoDB sync transaction failed, requeueing {Count} items for new connection", list!.Count);
                            // Puts this transaction's items back first, in their original order,
                            // followed by the items not yet dequeued, so order is kept for the
                            // retry; non-retryable errors rethrow without putting the list back.
                            var itemsToRequeue = values.ToArray();
                            values.Clear();

                            foreach (var item in list!)
                                values.Enqueue(item);

                            foreach (var item in itemsToRequeue)
                                values.Enqueue(item);
                        }
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Queues an empty batch when none is waiting, so items left in the record queues are committed again.
        /// </summary>
        private void RequeueStranded()
        {
            // When a batch is already waiting, it will run Commit anyway; otherwise an empty batch
            // makes the worker run Commit again, and if the channel is full, TryWrite fails and
            // queued batches serve the same end.
            if (_channel.Reader.TryPeek(out var _) == false)
                _channel.Writer.TryWrite(Array.Empty<IMongoDbSyncable>());
        }
        /// <summary>
        /// Gets the maximum commit size.
        /// </summary>
        /// <returns></returns>
        private int GetMaxCommitSize()
        {
            // Smaller of the setting and the static cap, at least 1: a setting of 0 gives 1; a
            // setting of 2000 with a cap of 1000 gives 1000.
            return Math.Max(Math.Min(_mongoDBSettings.SyncerCommitSize, MAX_COMMIT_SIZE), 1);
        }

        /// <summary>
        /// Checks if the processing task thread is running.
        /// </summary>
        private void CheckRun()
        {
            // Fast path without the lock; _isAlive is volatile so a set from another thread is
            // seen.
            if (_isAlive == true) return;
            lock (_startLock)
            {
                // Check if processing task thread is running.
                if (_isAlive == true) return;
                var cancellationToken = _cancellationTokenSource.Token;
                // Records are built before the worker starts; if this throws, _isAlive stays false
                // and the next call tries again.
                BuildRecord();
                // ExecuteAsync returns a Task, so StartNew yields a nested task; Unwrap gives one
                // that completes when the worker itself finishes, and LongRunning gives its
                // synchronous start its own thread.
                _runner = Task.Factory.StartNew(
                    () => ExecuteAsync(cancellationToken),
                    CancellationToken.None,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Default)
                    .Unwrap();
                _isAlive = true;
                // When the worker ends for any reason, faults are logged and the runner and alive
                // flag are cleared under the same lock, so the next CheckRun starts a new worker.
                _runner.ContinueWith(t =>
                {
                    try
                    {
                        if (t.IsFaulted)
                            _logger.Error(t.Exception, "Runner crashed");
                    }
                    finally
                    {
                        lock (_startLock)
                        {
                            _runner = null;
                            _isAlive = false;
                        }
                    }
                },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.Default);
            }
        }
    }
}
