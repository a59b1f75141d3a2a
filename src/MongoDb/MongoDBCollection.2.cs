/*
 * A generic store over one MongoDB collection of archive models that ties every write to a shared
 * client session and keeps archive metadata current. Read methods turn a LINQ predicate into a
 * filter, run it on the session and record elapsed time and a query count on optional counters
 * labelled with the type name. Most write methods first refuse to run on a readonly instance,
 * stamp metadata through AddMetadata, and then hand the driver call to RetryLogic, which opens a
 * session transaction if none is open and reruns the call on error code 112. The bulk update and
 * synchronize loops read the shared _retries field after each item to decide whether to stop.
 */
using Weltetor.Wildcat.Shared.Exceptions.Http;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Models;
using Weltetor.Wildcat.Shared.Services;
using MongoDB.Driver;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Every field is instance state, so all calls on one instance share the same session, transaction
/// state and _retries value.
/// </summary>
public class MongoDBCollection<T> : IMongoDBCollection<T> where T : IArchiveModel
{

    /// <summary>
    /// Counts reruns after the first attempt, so with 10 a call may run its operation up to 11
    /// times.
    /// </summary>
    public int MaxRetries { get; set; } = 10;

    private readonly IMongoCollection<T> _mongoCollection;

    private readonly IEnvironmentService _environmentService;
    private readonly FilterDefinitionBuilder<T> _filterDefinitionBuilder = new();
    private readonly UpdateDefinitionBuilder<T> _updateDefinitionBuilder = new();

    private readonly bool _isReadonly;
    /// <summary>
    /// JSON name of T's ArchiveMetadata property, used as the first segment of the dotted paths
    /// built for metadata updates.
    /// </summary>
    private readonly string _metadataField;
    private readonly IClientSessionHandle _clientSessionHandle;

    private readonly ICounter? _queriesCount;
    private readonly ICounter? _queriesTime;
    private readonly ICounter? _retryCount;
    private readonly string? _label;

    /// <summary>
    /// Holds the retry count of the most recent RetryLogic call, because it is reset at the start
    /// of each call.
    /// </summary>
    private int _retries;

    internal MongoDBCollection(MongoDbConnection connection,
        IEnvironmentService environmentService,
        IMongoCollection<T> mongoCollection,
        bool isReadonly,
        IClientSessionHandle clientSessionHandle,
        IMetricsManager? metricsManager)
    {
        _environmentService = environmentService;
        _mongoCollection = mongoCollection;
        _isReadonly = isReadonly;
        _clientSessionHandle = clientSessionHandle;
        // Assumes T declares a public property named ArchiveMetadata; the ! only silences the null
        // warning.
        _metadataField = typeof (T).GetProperty("ArchiveMetadata")!.GetJsonPropertyName();

        // Without a manager every counter stays null and each ?. call below skips its work. The as
        // casts also leave a counter null when the metric is missing or is not an ICounter.
        if (metricsManager is not null)
        {
            _label = typeof(T).Name;
            _queriesCount = metricsManager.GetMetric("mongodbcollection_count") as ICounter;
            _queriesTime = metricsManager.GetMetric("mongodbcollection_time") as ICounter;
            _retryCount = metricsManager.GetMetric("mongodbcollection_retries") as ICounter;
        }
    }

    public IQueryable<T> AsQueryable(TimeSpan? timeout)
    {
        // The timeout bounds both server run time and cursor waits; this query is built without
        // the session handle and records no metrics.
        return _mongoCollection.AsQueryable(new AggregateOptions
        {
            MaxTime = timeout,
            MaxAwaitTime = timeout
        });
    }

    public async Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> filter,
        CancellationToken cancellationToken)
    {
        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            // Limit 1 makes the server return at most one document; the cursor then yields it or
            // default when nothing matched.
            IAsyncCursor<T> cursor = await _mongoCollection!.FindAsync(_clientSessionHandle, def, new FindOptions<T, T>
            {
                Limit = 1
            }, cancellationToken);
        
            return await cursor.FirstOrDefaultAsync(cancellationToken);
        }
        finally
        {
            // Runs in finally, so a failed FindAsync is still timed and counted.
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _label!);
            _queriesCount?.Increase(1, _label!);
        }
        
    }

    /// <summary>
    /// Lazy: no query runs until the caller starts enumerating. The finally block runs when
    /// enumeration ends or the enumerator is disposed, so the recorded time includes the caller's
    /// work between items.
    /// </summary>
    public async IAsyncEnumerable<T> WhereAsync(Expression<Func<T, bool>> filter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            IAsyncCursor<T> cursor = await _mongoCollection!.FindAsync(_clientSessionHandle, def, (FindOptions<T, T>?)null, cancellationToken);

            while (await cursor.MoveNextAsync(cancellationToken))
            {
                foreach (T current in cursor.Current)
                {
                    yield return current;
                }
            }
        }
        finally
        {
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _label!);
            _queriesCount?.Increase(1, _label!);
        }
    }

    public Task InsertAsync(T data,
        CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to insert data into readonly collection");
        }

        // Stamped once before RetryLogic, so every retry writes the same object with the same
        // modified time.
        AddMetadata(data);

        return RetryLogic<object?>(async () =>
        {
            await _mongoCollection!.InsertOneAsync(_clientSessionHandle, data, null, cancellationToken);
            return null;
        }, cancellationToken);
    }

    public Task InsertAsync(IEnumerable<T> data,
        CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to insert data into readonly collection");
        }

        // data is enumerated here and again inside InsertManyAsync, so it must yield the same
        // objects both times for the stamped metadata to be inserted.
        foreach (T item in data)
        {
            AddMetadata(item);
        }

        return RetryLogic<object?>(async () =>
        {
            await _mongoCollection!.InsertManyAsync(_clientSessionHandle, data, null, cancellationToken);
            return null;
        }, cancellationToken);
    }

    public Task<long> UpdateMetadataAsync(Expression<Func<T, bool>> filter, string property, JsonNode metadata, CancellationToken cancellationToken)
    {
        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        // The path is built as text, for example a metadata field named m and property x give
        // m.Data.x. This method has no readonly check.
        UpdateDefinition<T>? update = _updateDefinitionBuilder.Set(_metadataField + "." + nameof(IArchiveMetadata.Data) + "." + property,  metadata);

        return RetryLogic(async () =>
        {
            UpdateResult result = await _mongoCollection!.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            // ModifiedCount leaves out matched documents that already held the value, and an
            // unacknowledged write reports 0.
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    public Task<long> DeleteAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to delete data into readonly collection");
        }

        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);

        return RetryLogic(async () =>
        {
            DeleteResult result = await _mongoCollection!.DeleteManyAsync(_clientSessionHandle, def, null, cancellationToken);
            return result.IsAcknowledged ? result.DeletedCount : 0;
        }, cancellationToken);
    }

    public Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter,
        Expression<Func<T, TField>> field,
        TField newValue,
        CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        // The expression form lets the driver map the member to its stored element name.
        UpdateDefinition<T> update = _updateDefinitionBuilder.Set(field, newValue);

        return RetryLogic(async () =>
        {
            UpdateResult result = await _mongoCollection!.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }
    
    public Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter,
        string propertyName,
        TField newValue,
        CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        // propertyName is used verbatim as the field path, so a dotted name reaches into nested
        // documents.
        UpdateDefinition<T> update = _updateDefinitionBuilder.Set(propertyName, newValue);

        return RetryLogic(async () =>
        {
            UpdateResult result = await _mongoCollection!.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }
    
    public Task<long> RemovePropertyAsync(Expression<Func<T, bool>> filter,
        string propertyName,
        CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        // Unset removes the field; matched documents that lack it are not counted as modified.
        UpdateDefinition<T> update = _updateDefinitionBuilder.Unset(propertyName);

        return RetryLogic(async () =>
        {
            UpdateResult result = await _mongoCollection!.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    public Task<long> UpdateAsync(T data, CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        AddMetadata(data);

        // Matches the stored document on Id as exposed through IMongoDbSyncable.
        FilterDefinition<T> def = _filterDefinitionBuilder.Eq(i => ((IMongoDbSyncable)i).Id, data.Id);

        return RetryLogic(async () =>
        {
            // With upsert a missing document is inserted, and ModifiedCount for that insert is 0,
            // so a new document adds nothing to the returned count.
            ReplaceOneResult result = await _mongoCollection!.ReplaceOneAsync(_clientSessionHandle, def, data, new ReplaceOptions()
            {
                IsUpsert = true,
            }, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    public async Task<long> UpdateAsync(IEnumerable<T> data, CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        long count = 0L;

        // Baseline of the retry counter for the loop. Each UpdateAsync resets _retries to 0
        // before retrying, so any retry inside one item pushes it above this baseline and the
        // whole batch stops. Only a call that opened the transaction retries, so no earlier write is lost.
        int current = 0;
        // RetryLogic does not close the transaction it opens, so after the first item opens one,
        // the later items run inside it with startedHere false and a code 112 error there is
        // rethrown at once.
        foreach (T item in data)
        {
            count += await UpdateAsync(item, cancellationToken);

            if (_retries > current)
            {
                throw new MongoDbException("Failed to bulk update, transaction aborted");
            }
        }
        
        // The sum of ModifiedCount over items, so upserted new documents add 0.
        return count;
    }

    public Task<long> SetMetadataTagAsync(Expression<Func<T, bool>> filter, string key, string value,
        CancellationToken cancellationToken)
    {
        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);
        UpdateDefinition<T>? update;
        // An empty or null value removes the tag instead of storing an empty string, for example
        // key k under field m is unset at m.Tags.k.
        if (string.IsNullOrEmpty(value))
        {
            update = _updateDefinitionBuilder.Unset(_metadataField + "." + nameof(IArchiveMetadata.Tags) + "." + key);
        }
        else
        {
            update = _updateDefinitionBuilder.Set(_metadataField + "." + nameof(IArchiveMetadata.Tags) + "." + key, value);
        }

        return RetryLogic(async () =>
        {
            UpdateResult result = await _mongoCollection!.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    public async Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter,
        int? skip,
        int? limit,
        CancellationToken cancellationToken)
    {
        // The initial capacity comes from limit, or 0 without one; a null skip or limit leaves
        // that option unset.
        List<T> result = new(limit ?? 0);
        FindOptions<T, T>? options = new()
        {
            Skip = skip,
            Limit = limit
        };

        FilterDefinition<T> def = _filterDefinitionBuilder.Where(filter);

        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            IAsyncCursor<T> cursor = await _mongoCollection.FindAsync(_clientSessionHandle, def, options, cancellationToken);

            while (await cursor.MoveNextAsync(cancellationToken))
            {
                // Each server batch is appended, so the whole result is held in memory before
                // returning.
                result.AddRange(cursor.Current);
            }
        }
        finally
        {
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _label!);
            _queriesCount?.Increase(1, _label!);
        }

        return result;
    }

    public async Task<long> CountAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        FilterDefinition<T>? def = _filterDefinitionBuilder.Where(filter);
        Stopwatch stopwatch = Stopwatch.StartNew();
        // Metrics are recorded only when the count returns, since there is no try/finally here.
        long count = await _mongoCollection.CountDocumentsAsync(_clientSessionHandle, def, null, cancellationToken);
        _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _label!);
        _queriesCount?.Increase(1, _label!);

        return count;
    }

    /// <summary>
    /// Replaces the entity's metadata with a new object carrying the current DTO version,
    /// application name and runtime type name. It carries over Data, Tags, Created and Modified
    /// from the old object, passing null when there was none. The new object is both assigned and
    /// returned.
    /// </summary>
    public IArchiveMetadata GetArchiveMetadata(IArchiveModel entity)
    {
        //Update archive
        entity.ArchiveMetadata = new MongoDbArchiveMetadata(entity.GetDtoVersion(),
            _environmentService.ApplicationName,
            entity.GetType().Name,
            entity.ArchiveMetadata?.Data,
            entity.ArchiveMetadata?.Tags,
            entity.ArchiveMetadata?.Created,
            entity.ArchiveMetadata?.Modified);

        return entity.ArchiveMetadata;
    }

    public async Task<long> SynchronizeAsync(T data, CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        //Retrieve current data
        FilterDefinition<T>? filter = Builders<T>.Filter.Eq(nameof(IMongoDbSyncable.Id), data.Id);
        // Only the metadata and Id are fetched, with _id excluded, and read into NominalEntity.
        // This read is issued without the session handle.
        ProjectionDefinition<T, NominalEntity>? projection = Builders<T>.Projection.Include("_metadata").Include(nameof(IMongoDbSyncable.Id)).Exclude("_id");
        NominalEntity? currentData = await _mongoCollection.Find(filter).Project(projection).FirstOrDefaultAsync(cancellationToken);

        // With no stored document, data is written as given and the upsert in UpdateAsync inserts
        // it.
        if (currentData is not null)
        {
            IArchiveMetadata? currentMetadata = currentData.ArchiveMetadata;
            if (data.ArchiveMetadata is not null)
            {
                //process tags: missing tags added to updatable data
                foreach (KeyValuePair<string, string> tag in currentMetadata.Tags)
                {
                    // TryAdd keeps the incoming value on a key clash, so stored tags only fill
                    // gaps: stored {a:1,b:2} and incoming {a:9} give {a:9,b:2}.
                    data.ArchiveMetadata.Tags.TryAdd(tag.Key, tag.Value);
                }

                //process data: missing data added to updatable data
                foreach (KeyValuePair<string, JsonNode> jsonNode in currentMetadata.Data)
                {
                    if (!data.ArchiveMetadata.Data.ContainsKey(jsonNode.Key))
                    {
                        // The clone gives the incoming metadata its own node rather than one from
                        // the fetched document's tree.
                        data.ArchiveMetadata.Data.Add(jsonNode.Key, jsonNode.Value.DeepClone());
                    }
                }
            }
            else
            {
                // Without incoming metadata the stored object is adopted whole, and AddMetadata in
                // UpdateAsync then rebuilds it while keeping its tags and data.
                data.ArchiveMetadata = currentMetadata;
            }
        }

        return await UpdateAsync(data, cancellationToken);
    }

    public async Task<long> SynchronizeAsync(IEnumerable<T> data, CancellationToken cancellationToken)
    {
        if (_isReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection");
        }

        long count = 0L;

        // Same baseline check as the bulk UpdateAsync: a retry inside any item's write stops the
        // batch.
        int current = 0;
        foreach (T item in data)
        {
            count += await SynchronizeAsync(item, cancellationToken);

            if (_retries > current)
            {
                throw new MongoDbException("Failed to bulk update, transaction aborted");
            }
        }

        return count;
    }

    protected void StartTransactionIfNotOpen()
    {
        // Joins an open transaction instead of nesting, so a call made inside another caller's
        // transaction writes into it.
        if (!_clientSessionHandle.IsInTransaction)
        {
            _clientSessionHandle.StartTransaction();
        }
    }

    /// <summary>
    /// Runs func inside a session transaction, starting one if none is open. Only a
    /// MongoCommandException with code 112 in a transaction started by this call is retried; the transaction
    /// is aborted first and the whole func runs again. Any other error, or code 112 outside such a
    /// transaction, is rethrown at once.
    /// </summary>
    protected async Task<TResult> RetryLogic<TResult>(Func<Task<TResult>> func, CancellationToken cancellationToken)
    {
        // Reset on every call so the bulk loops see only this call's retries.
        _retries = 0;
        // Captured before the loop because after an abort the loop opens a new transaction, and
        // ownership must still reflect the state on entry.
        bool startedHere = !_clientSessionHandle.IsInTransaction;
        while (true)
        {
            StartTransactionIfNotOpen();

            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Time and count are recorded only for a successful attempt; reruns are counted in
                // _retryCount instead.
                TResult result = await func();
                _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _label!);
                _queriesCount?.Increase(1, _label!);
                return result;
            }
            catch (MongoCommandException e)
            {
                if (e.Code == 112)
                {
                    if (_clientSessionHandle.IsInTransaction)
                    {
                        // The transaction is aborted before retrying, so writes made earlier in
                        // the same transaction are dropped; a transaction that was already open
                        // when this call began is therefore not retried. The next loop starts a
                        // new transaction.
                        await _clientSessionHandle.AbortTransactionAsync(cancellationToken);

                        // Postfix increment: the check sees 0 through 9 and reruns, so with
                        // MaxRetries 10 the eleventh failure sees 10 and falls through to the
                        // rethrow.
                        if (startedHere && _retries++ < MaxRetries)
                        {
                            _retryCount?.Increase(1, _label!);
                            continue;
                        }
                    }
                }

                // Bare throw keeps the original stack trace for every error not retried above.
                throw;
            }
        }
    }

    /// <summary>
    /// Walks the entity graph, stamping metadata on the entity and on every nested archive model
    /// reachable through its public instance properties. A null entity or property value ends that
    /// branch.
    /// </summary>
    protected void AddMetadata(IArchiveModel? data)
    {
        if (data is null) return;

        Type dataType = data.GetType();
        IArchiveMetadata archiveMetadata = GetArchiveMetadata(data);

        //Update archive modified date
        archiveMetadata.UpdateModified();

        //Check recursive properties
        Type archiveInterface = typeof(IArchiveModel);
        Type enumerableType = typeof(IEnumerable);
        foreach (PropertyInfo propertyInfo in dataType.GetPublicNonStaticProperties())
        {
            // Properties typed as an archive model are stamped directly, whatever their value's
            // runtime type.
            if (archiveInterface.IsAssignableFrom(propertyInfo.PropertyType))
            {
                AddMetadata(propertyInfo.GetValue(data) as IArchiveModel);
            }
            else if (enumerableType.IsAssignableFrom(propertyInfo.PropertyType))
            {
                // Only the first generic argument is checked, so an array, which has no generic
                // arguments, or a dictionary keyed by string is not walked.
                Type? underlyingType = propertyInfo.PropertyType.GetGenericArguments()?.FirstOrDefault();

                if (underlyingType is not null && archiveInterface.IsAssignableFrom(underlyingType))
                {
                    if (propertyInfo.GetValue(data) is IEnumerable values)
                    {
                        // Cast throws if an element is not an archive model; a null element passes
                        // the cast and AddMetadata returns at once.
                        foreach (IArchiveModel value in values.Cast<IArchiveModel>())
                        {
                            AddMetadata(value);
                        }
                    }
                }
            }
        }
    }
}
