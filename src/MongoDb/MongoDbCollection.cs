using System.Diagnostics;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Models;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Services;
using Serilog;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Represents a MongoDB collection and provides high-level methods to interact with it.
/// </summary>
/// <typeparam name="T">The type of data stored in the collection.</typeparam>
public class MongoDbCollection<T> : IMongoDbCollection<T>
    where T : IArchiveModel
{
    private readonly IMongoCollection<T> _mongoCollection;
    private readonly ILogger _logger;
    private readonly IEnvironmentService _environmentService;
    private readonly MongoDB.Driver.FilterDefinitionBuilder<T> _filterDefinitionBuilder = new();
    private readonly MongoDB.Driver.UpdateDefinitionBuilder<T> _updateDefinitionBuilder = new();
    private readonly IClientSessionHandle _clientSessionHandle;
    private readonly ICounter? _queriesCount;
    private readonly ICounter? _queriesTime;
    private readonly ICounter? _retryCount;
    private readonly MongoDbTypeRegistration _mongoDbTypeRegistration;
    
    private int _retries;
    
    /// <summary>
    /// Represents the maximum number of retries allowed for an operation.
    /// </summary>
    public int MaxRetries
    {
        get;
        set;
    } = 3;

    internal MongoDbCollection(
        ILogger logger,
        IEnvironmentService environmentService,
        IMongoCollection<T> mongoCollection,
        MongoDbTypeRegistration mongoDbTypeRegistration,
        IClientSessionHandle clientSessionHandle,
        IMetricsManager? metricsManager)
    {
        _mongoDbTypeRegistration = mongoDbTypeRegistration;
        _logger = logger;
        _environmentService = environmentService;
        _mongoCollection = mongoCollection;
        _clientSessionHandle = clientSessionHandle;
        // When the manager is null or a metric is not an ICounter, the field stays null and that
        // metric is silently skipped.
        _queriesCount = metricsManager?.GetMetric("mongodbcollection_count") as ICounter;
        _queriesTime = metricsManager?.GetMetric("mongodbcollection_time") as ICounter;
        _retryCount = metricsManager?.GetMetric("mongodbcollection_retries") as ICounter;
    }

    /// <summary>
    /// Converts the current collection into an <see cref="IQueryable{T}"/> for linq queries.
    /// </summary>
    /// <remarks>
    /// This method uses the aggregation pipeline internally to process queries.
    /// The resulting <see cref="IQueryable{T}"/> represents the collection
    /// and can be further filtered, sorted, or projected in a type-safe manner using LINQ.
    /// The timeout parameter works for each individual request, not the whole query enumeration.
    /// Do keep in mind aggregation does have pipeline limitations.
    /// </remarks>
    /// <returns>An <see cref="IQueryable{T}"/> representation of the collection.</returns>
    public IQueryable<T> AsQueryable(TimeSpan? timeout)
    {
        // The same timeout limits both server execution time and the wait for each further batch
        // of results.
        return _mongoCollection.AsQueryable<T>(new AggregateOptions { MaxTime = timeout, MaxAwaitTime = timeout });
    }

    /// <summary>
    /// Retrieves the first document in the collection that matches the specified filter.
    /// </summary>
    /// <param name="filter">An expression used to filter the documents in the collection.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task that represents the asynchronous operation.
    /// The task result contains the first document that matches the filter or null if no documents are found.</returns>
    public async Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        var filterDef = _filterDefinitionBuilder.Where(filter);
        var stopWatch = Stopwatch.StartNew();

        try
        {
            // Limit = 1 asks the server for a single document instead of opening a full result
            // cursor.
            using var cursor = await _mongoCollection.FindAsync(_clientSessionHandle, filterDef, new FindOptions<T>
            {
                Limit = 1
            }, cancellationToken);
            return await cursor.FirstOrDefaultAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error in FirstOrDefaultAsync in collection {CollectionName}", _mongoDbTypeRegistration.CollectionName);
            throw;
        }
        finally
        {
            _queriesTime?.Increase(stopWatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }
    }

    /// <summary>
    /// Filters documents in the collection that match the specified criteria and returns them as an asynchronous stream.
    /// </summary>
    /// <param name="filter">An expression to filter the documents in the collection.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>An asynchronous stream of documents that match the filter condition.</returns>
    public async IAsyncEnumerable<T> WhereAsync(Expression<Func<T, bool>> filter,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var filterDef = _filterDefinitionBuilder.Where(filter);
        var stopWatch = Stopwatch.StartNew();
        // Opening the cursor is kept apart from the enumeration. C# does not allow yield return
        // inside a try block that has a catch clause, so only the open step is logged on failure.
        IAsyncCursor<T>? cursor = null;

        try
        {
            cursor = await _mongoCollection.FindAsync(_clientSessionHandle, filterDef, null, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error preparing cursor in WhereAsync in collection {CollectionName}",
                _mongoDbTypeRegistration.CollectionName);
            throw;
        }

        try
        {
            // The cursor is disposed and the metrics are recorded when the caller finishes or
            // abandons enumeration. The elapsed time therefore includes however long the consumer
            // took between items.
            using (cursor)
            {
                while (await cursor.MoveNextAsync(cancellationToken))
                {
                    foreach (var item in cursor.Current)
                    {
                        yield return item;
                    }
                }
            }
        }
        finally
        {
            _queriesTime?.Increase(stopWatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }
    }
    
    /// <summary>
    /// Adds a new document to the collection in the database.
    /// </summary>
    /// <param name="data">The document to be added to the collection.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public Task InsertAsync(T data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to insert data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }
        
        // Metadata is stamped before the retry loop, so every retry writes the same Created and
        // Updated values.
        UpdateArchiveMetadata(data);
        
        return RetryLogic<object?>(async () =>
        {
            await _mongoCollection.InsertOneAsync(_clientSessionHandle, data, null, cancellationToken); 
            return null;
        }, cancellationToken);
    }

    /// <summary>
    /// Adds a new collection of documents to the collection in the database.
    /// </summary>
    /// <param name="data">The collection of documents to add to the database.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public Task InsertAsync(IEnumerable<T> data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to insert data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        // The sequence is enumerated twice, once here and once by InsertManyAsync. A lazily
        // generated sequence could yield new objects the second time, and those would be inserted
        // without the metadata stamped here.
        foreach (var item in data)
        {
            UpdateArchiveMetadata(item);
        }

        return RetryLogic<object?>(async () =>
        {
            await _mongoCollection.InsertManyAsync(_clientSessionHandle, data, null, cancellationToken);
            return null;
        }, cancellationToken);
    }

    /// <summary>
    /// Adds or updates a metadata property within the document matching the provided filter.
    /// </summary>
    /// <param name="filter">An expression that defines the condition for selecting documents.</param>
    /// <param name="property">The metadata property to add or update.</param>
    /// <param name="metadata">The value of the metadata property.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public Task<long> UpdateMetadataAsync(Expression<Func<T, bool>> filter, string property, JsonNode metadata, CancellationToken cancellationToken)
    {
        // Unlike the other writes, this method and SetMetadataTagAsync do not check IsReadonly.
        var def = _filterDefinitionBuilder.Where(filter);
        // The target path is built as <metadata property>.Data.<property>. A dot inside the
        // property name therefore writes a deeper nested path.
        var update = _updateDefinitionBuilder.Set(MongoDbExtensions.MetadataPropertyName + ".Data." + property, metadata);

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            // An unacknowledged write reports zero, as if nothing matched.
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }
    
    /// <summary>
    /// Deletes documents from the collection that match the specified filter.
    /// </summary>
    /// <param name="filter">Filter Predicate.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>The number of removed documents.</returns>
    public Task<long> DeleteAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to delete data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        var def = _filterDefinitionBuilder.Where(filter);

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.DeleteManyAsync(_clientSessionHandle, def, null, cancellationToken);
            return result.IsAcknowledged ? result.DeletedCount : 0;
        }, cancellationToken);
    }

    /// <summary>
    /// Updates a specific field in documents that match the provided filter and field selector.
    /// </summary>
    /// <typeparam name="TField">The type of the field being updated.</typeparam>
    /// <param name="filter">An expression to filter the documents that need updating.</param>
    /// <param name="field">The field to be updated.</param>
    /// <param name="newValue">The new value to set for the specified field.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>The number of modified documents.</returns>
    public Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter, Expression<Func<T, TField>> field, TField newValue, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        var def = _filterDefinitionBuilder.Where(filter);
        var update = _updateDefinitionBuilder.Set(field, newValue);

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);        
    }
    
    /// <summary>
    /// Updates a specific property in documents that match the provided filter.
    /// </summary>
    /// <typeparam name="TField">The type of the field being updated.</typeparam>
    /// <param name="filter">An expression to filter the documents that need updating.</param>
    /// <param name="propertyName">The name of the field to be updated.</param>
    /// <param name="newValue">The new value to set for the specified field.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>The number of modified documents.</returns>
    public Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter, string propertyName, TField newValue, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        var def = _filterDefinitionBuilder.Where(filter);
        var update = _updateDefinitionBuilder.Set(propertyName, newValue);

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }
    
    public Task<long> RemovePropertyAsync(Expression<Func<T, bool>> filter, string propertyName, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        var def = _filterDefinitionBuilder.Where(filter);
        var update = _updateDefinitionBuilder.Unset(propertyName);

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);

    }

    /// <summary>
    /// Replaces a single document in the collection that matches the given filter with the provided new document.
    /// </summary>
    /// <param name="data">The new document to replace the existing one with.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>The number of modified documents.</returns>
    public Task<long> UpdateAsync(T data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }
            
        UpdateArchiveMetadata(data);
        
        // Replacement is keyed only on Id. Because of the upsert below, an unknown Id inserts a
        // new document.
        var def = _filterDefinitionBuilder.Eq(i => i.Id, data.Id);
        
        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.ReplaceOneAsync(_clientSessionHandle, def, data, new ReplaceOptions
            {
                IsUpsert = true
            }, cancellationToken);
            // An upserted insert counts as zero modified documents, so a new record adds nothing
            // to the returned total. A replacement identical to the stored document also reports
            // zero.
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    /// <summary>
    /// Replaces multiple documents in the collection that match the given criteria with the provided data.
    /// </summary>
    /// <param name="data">An enumerable collection containing the new documents to replace the matching documents.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>The number of modified documents.</returns>
    public async Task<long> UpdateAsync(IEnumerable<T> data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        long result = 0;
        
        // Snapshot of the retry counter. Each nested UpdateAsync resets _retries to zero and
        // increments it only on a conflict retry, so a value above this snapshot means that item
        // needed a retry.
        var current = _retries;
        
        foreach (var item in data)
        {
            // Each item is awaited in turn rather than in parallel. All of them share one session
            // and one _retries field, so concurrent calls would interleave transactions on that
            // session.
            result += await UpdateAsync(item, cancellationToken);

            // The bulk update stops at the first item that needed a retry, even if that retry
            // later succeeded. Items written before it are not undone here.
            if (_retries > current)
            {
                throw new MongoDbException("Failed to bulk update, transaction aborted " + _mongoDbTypeRegistration.CollectionName);
            }
        }
        
        return result;
    }

    /// <summary>
    /// Updates metadata tags in items matching the given filter.
    /// </summary>
    /// <param name="filter">Filter Predicate.</param>
    /// <param name="key">Target Tag Metadata Key.</param>
    /// <param name="value">New Tag Value.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>Number of Modified Records.</returns>
    public Task<long> SetMetadataTagAsync(Expression<Func<T, bool>> filter, string key, string value, CancellationToken cancellationToken)
    {
        UpdateDefinition<T> update;
        var def = _filterDefinitionBuilder.Where(filter);
        
        // A null or empty value removes the tag instead of storing an empty string.
        if (string.IsNullOrEmpty(value))
        {
            update = _updateDefinitionBuilder.Unset(MongoDbExtensions.MetadataPropertyName + ".Tags." + key);
        }
        else
        {
            update = _updateDefinitionBuilder.Set(MongoDbExtensions.MetadataPropertyName + ".Tags." + key, value);
        }

        return RetryLogic(async () =>
        {
            var result = await _mongoCollection.UpdateManyAsync(_clientSessionHandle, def, update, null, cancellationToken);
            return result.IsAcknowledged ? result.ModifiedCount : 0;
        }, cancellationToken);
    }

    /// <summary>
    /// Retrieves a list of items from the collection based on the specified filter, sorting, skipping, and limiting criteria.
    /// </summary>
    /// <param name="filter">An expression to filter the documents in the collection.</param>
    /// <param name="skip">The number of items to skip from the result set. If null, no items are skipped.</param>
    /// <param name="limit">The maximum number of items to retrieve. If null, no limit is applied.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A read-only list of items that match the specified criteria.</returns>
    public async Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, 
        int? skip, int? limit, CancellationToken cancellationToken)
    {
        // The list is presized to the limit when one is given. A null limit starts the list empty.
        var itemList = new List<T>(limit ?? 0);
        var findOptions = new FindOptions<T, T>()
        {
            Skip = skip,
            Limit = limit
        };
        var filterDef = _filterDefinitionBuilder.Where(filter);
        var stopWatch = Stopwatch.StartNew();
        
        try
        {
            using var cursor = await _mongoCollection.FindAsync(_clientSessionHandle, filterDef, findOptions, cancellationToken);
            while (await cursor.MoveNextAsync(cancellationToken))
            {
                itemList.AddRange(cursor.Current);
            }
        }
        finally
        {
            _queriesTime?.Increase(stopWatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }

        return itemList;
    }
    
    /// <summary>
    /// Counts the number of documents in the collection that match the specified filter.
    /// </summary>
    /// <param name="filter">An expression to filter the documents in the collection.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the count of documents that match the filter.</returns>
    public async Task<long> CountAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        var filterDef = _filterDefinitionBuilder.Where(filter);
        var stopWatch = Stopwatch.StartNew();
        // No try/finally here, so a failed count records neither timing nor count.
        var result = await _mongoCollection.CountDocumentsAsync(_clientSessionHandle, filterDef, null, cancellationToken);
            
        _queriesTime?.Increase(stopWatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
        _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        
        return result;
    }

    /// <summary>
    /// Retrieves the archive metadata for the specified document. If no metadata exists, it creates new metadata and returns it.
    /// </summary>
    /// <param name="entity">The document for which the archive metadata is required.</param>
    /// <returns>The existing or newly updated archive metadata of the document.</returns>
    public IArchiveMetadata? GetArchiveMetadata(IArchiveModel entity)
    {
        // Missing metadata is created on the entity itself as a side effect, so a read through
        // this method changes the object passed in.
        return entity == null ? null : entity.ArchiveMetadata ?? UpdateArchiveMetadata(entity);
    }
    
    /// <summary>
    /// Updates the archive metadata for the provided document, ensuring that the metadata reflects the latest state
    /// of the document, including versioning, application name, and timestamps for creation and update.
    /// </summary>
    /// <param name="entity">The document for which the archive metadata needs to be updated.</param>
    /// <returns>The updated archive metadata of the document.</returns>
    public IArchiveMetadata UpdateArchiveMetadata(IArchiveModel entity)
    {
        // The metadata is rebuilt on every call. Data, Tags and Created carry over from any
        // existing metadata, Updated is always set to the current UTC time, and Created falls back
        // to now only when no metadata exists yet.
        entity.ArchiveMetadata = new MongoDbArchiveMetadata(entity.GetDtoVersion(),
            _environmentService.ApplicationName, entity.GetType().Name, entity.ArchiveMetadata?.Data, entity.ArchiveMetadata?.Tags, entity.ArchiveMetadata?.Created ?? DateTime.UtcNow, DateTime.UtcNow);
        return entity.ArchiveMetadata;
    }

    /// <summary>
    /// Synchronizes the metadata of a single document by incorporating any missing metadata tags and properties
    /// from the existing document with the new version before updating it in the collection.
    /// </summary>
    /// <param name="data">The document to be synchronized and updated in the collection.</param>
    /// <param name="cancellationToken">The token to monitor for cancellation requests during the operation.</param>
    /// <returns>The number of modified documents.</returns>
    public async Task<long> SynchronizeAsync(T data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }

        // The lookup uses the string field name "Id" rather than an expression. It assumes the
        // document's identifier is stored under that element name.
        var fieldDefinition = Builders<T>.Filter.Eq("Id", data.Id);
        // Only the archive metadata is projected into NominalEntity. This lets the existing record
        // be read without deserialising it as T.
        var projection = NominalEntity.BuildProjection<T>();
        var existingData = await _mongoCollection.Find(_clientSessionHandle, fieldDefinition)
            .Project<NominalEntity>(projection).FirstOrDefaultAsync(cancellationToken);

        if (existingData != null)
        {
            var existingArchive = existingData.ArchiveMetadata;
            if (data.ArchiveMetadata != null)
            {
                // Existing tags fill in only the keys the incoming document lacks. Incoming values
                // always win; for example, an incoming tag A=1 is kept against a stored A=2, while
                // a stored B=3 is added.
                foreach (var tag in existingArchive.Tags)
                {
                    data.ArchiveMetadata.Tags.TryAdd(tag.Key, tag.Value);
                }
                // Metadata data entries follow the same merge rule. Stored values are deep-cloned
                // so the incoming document does not share JsonNode instances with the loaded
                // record; a JsonNode can belong to only one parent.
                foreach (var dataEntry in existingArchive.Data)
                {
                    if (!data.ArchiveMetadata.Data.ContainsKey(dataEntry.Key))
                    {
                        data.ArchiveMetadata.Data.Add(dataEntry.Key,dataEntry.Value.DeepClone());
                    }
                }
            }
            else
            {
                // When the incoming document has no metadata, it takes the stored metadata whole.
                // UpdateAsync then rebuilds it, keeping the original Created timestamp.
                data.ArchiveMetadata = existingArchive;
            }
        }

        // UpdateAsync upserts the document, so a document with no existing record is inserted
        // rather than skipped.
        return await UpdateAsync(data, cancellationToken);
    }

    /// <summary>
    /// Synchronizes multiple documents in a collection by updating or inserting them
    /// and ensuring their metadata consistency with existing records.
    /// </summary>
    /// <param name="data">An enumerable collection of documents to be synchronized.</param>
    /// <param name="cancellationToken">The token to monitor for cancellation requests during the operation.</param>
    /// <returns>The number of modified documents.</returns>
    public async Task<long> SynchronizeAsync(IEnumerable<T> data, CancellationToken cancellationToken)
    {
        if (_mongoDbTypeRegistration.IsReadonly)
        {
            throw new MongoDbException("Attempted to update data into readonly collection " + _mongoDbTypeRegistration.CollectionName);
        }
        
        long result = 0;
        
        // Same retry-snapshot check as the bulk UpdateAsync. Each item's sync goes through
        // UpdateAsync, which resets and bumps the shared counter.
        var current = _retries;
        
        foreach (var item in data)
        {
            result += await SynchronizeAsync(item, cancellationToken);

            if (_retries > current)
            {
                throw new MongoDbException("Failed to bulk update, transaction aborted " + _mongoDbTypeRegistration.CollectionName);
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// Starts a new transaction if there is no active transaction for the current session.
    /// </summary>
    /// <returns>
    /// Returns true if a new transaction was started; otherwise, false if an existing transaction is already in progress.
    /// </returns>
    protected bool StartTransactionIfNotOpen()
    {
        if (!_clientSessionHandle.IsInTransaction)
        {
            _clientSessionHandle.StartTransaction();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Executes a given operation while implementing retry logic to handle transient errors. If a transaction is already open,
    /// the operation is performed within the existing transaction without starting a new one. Attempts to commit the transaction
    /// are retried in case of specific errors such as multiple writers on the same document, to ensure eventual success.
    /// </summary>
    /// <typeparam name="TResult">The type of result returned by the operation being executed.</typeparam>
    /// <param name="func">The function representing the database operation to be executed. It returns a task with the result.</param>
    /// <param name="cancellationToken">Cancellation Token.</param>
    /// <returns>A task representing the asynchronous operation, containing the result of the executed operation.</returns>
    /// <exception cref="MongoCommandException">Thrown if a MongoDB command fails and retries are no longer possible or valid.</exception>
    protected async Task<TResult> RetryLogic<TResult>(Func<Task<TResult>> func, CancellationToken cancellationToken)
    {
        // Resets the shared retry counter at the start of every call. The bulk UpdateAsync and
        // SynchronizeAsync overloads snapshot _retries before each item and treat any rise after a
        // call as a failed item. That check only works because each call starts again from zero.
        _retries = 0;
        // Only the call that opened the transaction may commit it or retry. If a caller already
        // holds an open transaction on this session, the write joins that transaction, and any
        // command error goes back to the caller unretried.
        cancellationToken.ThrowIfCancellationRequested();
        var innerTransaction = StartTransactionIfNotOpen();
        
        while (true)
        {
            try
            {
                var stopWatch = Stopwatch.StartNew();
                var result = await func();

                if (innerTransaction)
                {
                    // The commit comes before the metrics are recorded. A commit that throws is
                    // caught below like any other failure, so the timing and count are never
                    // recorded for it.
                    _clientSessionHandle.CommitTransaction();
                }
                
                // Timing covers only the last attempt. The stopwatch restarts on each loop
                // iteration, so earlier conflicted attempts and backoff delays are left out.
                _queriesTime?.Increase(stopWatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
                _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);

                return result;
            }
            catch (MongoCommandException commandException)
            {
                // A conflict inside a transaction this call did not open must not be aborted or
                // retried here. The owning caller decides what to do with it.
                if (!innerTransaction)
                {
                    throw;
                }
                
                // Multiple Writers Same Document - Basically only one write at a time, so we need to retry
                if (commandException.Code == 112 && _clientSessionHandle.IsInTransaction)
                {
                    // Aborts the conflicted transaction and opens a fresh one before the next
                    // attempt. The operation is then replayed from scratch inside a clean
                    // transaction.
                    await _clientSessionHandle.AbortTransactionAsync(cancellationToken);
                    
                    // With MaxRetries at 3, the operation runs at most four times: the first
                    // attempt plus three retries. The fourth conflict is logged and rethrown. A
                    // MaxRetries of 0 rethrows on the first conflict.
                    if (_retries >= MaxRetries)
                    {
                        _logger.Error(commandException, "MongoDB command exception occurred in collection and reached max retries {CollectionName}", _mongoDbTypeRegistration.CollectionName);
                        throw;
                    }
                    
                    _retryCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
                    
                    // The backoff grows linearly from the pre-increment value: 0 ms, then 100 ms,
                    // then 200 ms, capped at 1000 ms. The first retry therefore happens with no
                    // delay at all. The post-increment is also what moves _retries above the
                    // snapshot taken by the bulk loops.
                    await Task.Delay(Math.Min(_retries++ * 100, 1000), cancellationToken);

                    // A new transaction is opened only when another attempt will follow.
                    StartTransactionIfNotOpen(); // Attempt to start a new transaction
                    continue;
                }
                
                _logger.Error(commandException, "MongoDB command exception occurred in collection {CollectionName}", _mongoDbTypeRegistration.CollectionName);
                if (_clientSessionHandle.IsInTransaction)
                {
                    await _clientSessionHandle.AbortTransactionAsync(CancellationToken.None);
                }
                throw;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error in RetryLogic in collection {CollectionName}", _mongoDbTypeRegistration.CollectionName);
                if (innerTransaction && _clientSessionHandle.IsInTransaction)
                {
                    await _clientSessionHandle.AbortTransactionAsync(CancellationToken.None);
                }
                throw;
            }
        }
    }
}
