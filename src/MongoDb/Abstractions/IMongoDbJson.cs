/*
 * Untyped read access to a collection: queries filter over string-keyed dictionaries, while reads
 * return JSON nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbJson
{
    /// <summary>
    /// Only AsQueryable returns dictionaries; every other read returns JsonNode values.
    /// </summary>
    IQueryable<Dictionary<string, object>> AsQueryable(TimeSpan? timeout);
    Task<JsonNode?> FirstOrDefaultAsync(Expression<Func<Dictionary<string, object>, bool>> filter, CancellationToken cancellationToken);

    /// <summary>
    /// The token defaults to none here, while ToListAsync takes nullable skip and limit values for
    /// paging.
    /// </summary>
    IAsyncEnumerable<JsonNode> WhereAsync(Expression<Func<Dictionary<string, object>, bool>> filter, CancellationToken cancellationToken = default);	
    Task<IReadOnlyList<JsonNode>> ToListAsync(Expression<Func<Dictionary<string, object>, bool>> filter, int? skip, int? limit, CancellationToken cancellationToken);
	Task<long> CountAsync(Expression<Func<Dictionary<string, object>, bool>> filter, CancellationToken cancellationToken);
}
