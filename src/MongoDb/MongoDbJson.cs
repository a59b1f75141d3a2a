using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using MongoDB.Driver;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
///     Provides a mongodb json interface.
/// </summary>
public class MongoDbJson : IMongoDbJson
{
    private readonly FilterDefinitionBuilder<Dictionary<string, object>> _filterDefinitionBuilder;
    private readonly IMongoCollection<Dictionary<string, object>> _mongoCollection;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MongoDbJson"/> class.
    /// </summary>
    /// <param name="mongoCollection">The mongo collection.</param>
    internal MongoDbJson(IMongoCollection<Dictionary<string, object>> mongoCollection)
    {
        _mongoCollection = mongoCollection;
        _filterDefinitionBuilder = new FilterDefinitionBuilder<Dictionary<string, object>>();
    }

    /// <summary>
    ///     Gets the collection as queryable.
    /// </summary>
    /// <param name="timeout">The timeout of the query.</param>
    /// <returns>The collection as queryable.</returns>
    public IQueryable<Dictionary<string, object>> AsQueryable(TimeSpan? timeout)
    {
        // The same timeout bounds both the server run time and each wait for more results; null
        // sets no limit.
        return _mongoCollection.AsQueryable(new AggregateOptions { MaxTime = timeout, MaxAwaitTime = timeout });
    }

    /// <summary>
    ///     Executes a query and brings the count of results.
    /// </summary>
    /// <param name="filter">The select filter.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task with the count of query result.</returns>
    public Task<long> CountAsync(
        Expression<Func<Dictionary<string, object>, bool>> filter,
        CancellationToken cancellationToken)
    {
        // The expression is translated to a server-side filter, so it may use only members the
        // driver can translate.
        var expr = _filterDefinitionBuilder.Where(filter);

        // Null options count every document that matches the filter.
        return _mongoCollection.CountDocumentsAsync(expr, null, cancellationToken);
    }

    /// <summary>
    ///     Executes a filter and returns the first entity match.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task with the JsonNode instance.</returns>
    public async Task<JsonNode?> FirstOrDefaultAsync(
        Expression<Func<Dictionary<string, object>, bool>> filter,
        CancellationToken cancellationToken)
    {
        // The limit of one lets the server stop after the first match.
        var expr = _filterDefinitionBuilder.Where(filter);
        using IAsyncCursor<JsonNode> cursor = await _mongoCollection.FindAsync(
            expr,
            new FindOptions<Dictionary<string, object>, JsonNode> { Limit = 1 },
            cancellationToken);

        return await cursor.FirstOrDefaultAsync(cancellationToken);
    }

    /// <summary>
    ///     Executes a filter and returns a readonly list <see cref="List{T}"/> of entities.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="skip">How many entities should be skipped.</param>
    /// <param name="limit">How many entities should be retrieved.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task with the readonly list <see cref="List{T}"/> of entities.</returns>
    public async Task<IReadOnlyList<JsonNode>> ToListAsync(
        Expression<Func<Dictionary<string, object>, bool>> filter,
        int? skip,
        int? limit,
        CancellationToken cancellationToken)
    {
        // The list is pre-sized to the limit when one is given; without one it starts empty and
        // grows.
        var json = new List<JsonNode>(limit ?? 0);

        // Null skip or limit are left unset, which skips nothing and returns every match.
        var findOptions = new FindOptions<Dictionary<string, object>, JsonNode>
        {
            Skip = skip,
            Limit = limit,
        };

        var expr = _filterDefinitionBuilder.Where(filter);
        using var cursor = await _mongoCollection.FindAsync(
            expr,
            findOptions,
            cancellationToken);
        // Each batch from the cursor is appended in turn, so the whole result is held in memory
        // before returning.
        while (await cursor.MoveNextAsync(cancellationToken))
        {
            json.AddRange(cursor.Current);
        }

        return json;
    }

    /// <summary>
    ///     Executes a filter and returns the entities match.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task with the entities match.</returns>
    public async IAsyncEnumerable<JsonNode> WhereAsync(
        Expression<Func<Dictionary<string, object>, bool>> filter,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Results are yielded batch by batch, so only one batch is held at a time; the cursor is
        // disposed when enumeration ends or is abandoned.
        var expr = _filterDefinitionBuilder.Where(filter);
        using IAsyncCursor<JsonNode> cursor = await _mongoCollection.FindAsync(expr, new FindOptions<Dictionary<string, object>, JsonNode>(), cancellationToken);
        while (await cursor.MoveNextAsync(cancellationToken))
        {
            foreach (JsonNode json in cursor.Current)
            {
                yield return json;
            }
        }
    }
}
