/*
 * Runs read-only queries against a MongoDB collection of DTOs: LINQ predicates become filter
 * definitions, go to the driver as find, count or distinct commands, and results are read from the
 * returned cursor. Most query methods time themselves with a stopwatch. When counters exist, they
 * add the elapsed milliseconds and one query, tagged with the registered collection name. Find
 * calls mostly apply the registration's projection, so returned objects may hold only projected
 * fields. AsQueryable and DistinctAsync record no metrics.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb;

public class MongoDBView<T> : IMongoDBView<T> 
    where T: Dtos.IDto
{
    private readonly FilterDefinitionBuilder<T> _filterDefinitionBuilder;
    private readonly IMongoCollection<T> _mongoCollection;

    /// <summary>
    /// Both counters stay null when no metrics manager is given or when the named metric is not an
    /// ICounter, because of the "as" cast; every use goes through ?. so metrics are then skipped.
    /// </summary>
    private readonly ICounter? _queriesCount;
    private readonly ICounter? _queriesTime;
    private readonly MongoDbTypeRegistration _mongoDbTypeRegistration;

    internal MongoDBView(IMongoCollection<T> mongoCollection, MongoDbTypeRegistration mongoDbTypeRegistration, IMetricsManager? metricsManager)
    {
        _mongoCollection = mongoCollection;
        _filterDefinitionBuilder = new FilterDefinitionBuilder<T>();
        _mongoDbTypeRegistration = mongoDbTypeRegistration;

        if (metricsManager != null)
        {
            _queriesCount = metricsManager.GetMetric("mongodbcollection_count") as ICounter;
            _queriesTime = metricsManager.GetMetric("mongodbcollection_time") as ICounter;
        }
    }

    public IQueryable<T> AsQueryable(TimeSpan? timeout)
    {
        // MaxTime and MaxAwaitTime share the same timeout; a null timeout leaves both unset.
        return _mongoCollection.AsQueryable(new AggregateOptions{ MaxTime = timeout, MaxAwaitTime = timeout });
    }

    public async Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        var filterDefinition = _filterDefinitionBuilder.Where(filter);

        var stopwatch = Stopwatch.StartNew();
        try
        {
            // Limit 1 makes the server return at most one document; the cursor is disposed when
            // the method returns.
            using var cursor = await _mongoCollection
                .FindAsync(filterDefinition, new FindOptions<T, T>
                {
                    Limit = 1,
                    Projection = _mongoDbTypeRegistration.GetProjection<T>()
                }, cancellationToken);

            return await cursor.FirstOrDefaultAsync(cancellationToken);
        }
        finally
        {
            // Placed in finally so time and count are also recorded when the query throws or is
            // cancelled.
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }
    }

    /// <summary>
    /// As an async iterator, nothing runs until enumeration begins, so the measured time runs from
    /// the first MoveNextAsync to the end of enumeration and includes the caller's work between
    /// items; no projection is set, so full documents are returned.
    /// </summary>
    public async IAsyncEnumerable<T> WhereAsync(Expression<Func<T, bool>> filter, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var filterDefinition = _filterDefinitionBuilder.Where(filter);

        var stopwatch = Stopwatch.StartNew();
        try
        {
            using var cursor = await _mongoCollection
                .FindAsync(filterDefinition, new FindOptions<T, T>(), cancellationToken);

            while (await cursor.MoveNextAsync(cancellationToken))
            {
                foreach (var current in cursor.Current)
                {
                    yield return current;
                }
            }
        }
        finally
        {
            // Runs when enumeration finishes or the caller disposes the enumerator early, such as
            // by breaking out of await foreach.
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }
    }

    public Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        return ToListAsync(filter, null, null, cancellationToken);
    }

    public async Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, int? skip, int? limit, CancellationToken cancellationToken)
    {
        // Capacity is the limit or zero; limit 50 reserves 50 slots, while null starts empty and
        // grows.
        var result = new List<T>(limit ?? 0);

        var findOptions = new FindOptions<T, T> { Skip = skip, Limit = limit, Projection = _mongoDbTypeRegistration.GetProjection<T>() };
        var filterDefinition = _filterDefinitionBuilder.Where(filter);
        var stopwatch = Stopwatch.StartNew();

        try
        {
            using var cursor = await _mongoCollection.FindAsync(filterDefinition, findOptions, cancellationToken);
            // Each MoveNextAsync fetches the next batch and AddRange copies it, so every matching
            // document ends up in memory.
            while (await cursor.MoveNextAsync(cancellationToken))
                result.AddRange(cursor.Current);
        }
        finally
        {
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }

        return result;
    }

    public async Task<IReadOnlyList<T>> ToListAsync(int? skip, int? limit, CancellationToken cancellationToken)
    {
        var result = new List<T>(limit ?? 0);

        var findOptions = new FindOptions<T, T> { Skip = skip, Limit = limit, Projection = _mongoDbTypeRegistration.GetProjection<T>() };
        // The empty filter matches every document, so skip and limit page over the whole
        // collection.
        var filterDefinition = _filterDefinitionBuilder.Empty;
        var stopwatch = Stopwatch.StartNew();

        try
        {
            using var cursor = await _mongoCollection.FindAsync(filterDefinition, findOptions, cancellationToken);
            while (await cursor.MoveNextAsync(cancellationToken))
                result.AddRange(cursor.Current);
        }
        finally
        {
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }

        return result;
    }

    public async Task<long> CountAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        var filterDefinition = _filterDefinitionBuilder.Where(filter);
        var stopwatch = Stopwatch.StartNew();
        // Not wrapped in try/finally, so metrics are recorded only after the count succeeds; a
        // thrown or cancelled count records none.
        var result = await _mongoCollection.CountDocumentsAsync(filterDefinition, null, cancellationToken);
        _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
        _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        return result;
    }

    public async Task<bool> AnyAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken)
    {
        var filterDefinition = _filterDefinitionBuilder.Where(filter);
        var stopwatch = Stopwatch.StartNew();

        try
        {
            using var cursor = await _mongoCollection
                .FindAsync(filterDefinition, new FindOptions<T>
                {
                    Limit = 1,
                    Projection = Builders<T>.Projection.Include("_id") // minimize payload
                }, cancellationToken);

            // Short-circuits to false when no batch arrives; otherwise true only if the first
            // batch holds a document.
            return await cursor.MoveNextAsync(cancellationToken) && cursor.Current.Any();
        }
        finally
        {
            _queriesTime?.Increase(stopwatch.ElapsedMilliseconds, _mongoDbTypeRegistration.CollectionName);
            _queriesCount?.Increase(1, _mongoDbTypeRegistration.CollectionName);
        }
    }

    public async Task<IReadOnlyList<TField>> DistinctAsync<TField>(FieldDefinition<T, TField> field, FilterDefinition<T> filter, CancellationToken cancellationToken)
    {
        // A null filter becomes Empty, so distinct values then come from the whole collection.
        using var cursor = await _mongoCollection.DistinctAsync(field, filter ?? _filterDefinitionBuilder.Empty, cancellationToken: cancellationToken);
        return await cursor.ToListAsync(cancellationToken: cancellationToken);
    }
}
