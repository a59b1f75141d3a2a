/*
 * Typed access to a MongoDB collection of archive models: LINQ queries, filtered reads with
 * paging, inserts, updates, synchronization, deletes, and targeted edits of metadata, tags and
 * single properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Services;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbCollection<T>
    where T : IArchiveModel
{
    IQueryable<T> AsQueryable(TimeSpan? timeout);

    /// <summary>
    /// Takes any IArchiveModel, not only T, and returns its archive metadata.
    /// </summary>
    IArchiveMetadata GetArchiveMetadata(IArchiveModel entity);

    Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);
    
    /// <summary>
    /// Matches stream back as an async sequence; the token defaults to none, so a caller can omit
    /// it.
    /// </summary>
    IAsyncEnumerable<T> WhereAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken = default);
    
    Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, int? skip, int? limit, CancellationToken cancellationToken);
    
    Task<long> CountAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);

    /// <summary>
    /// Inserts come in two forms, one model or a sequence of models.
    /// </summary>
    Task InsertAsync(T data, CancellationToken cancellationToken);
    
    Task InsertAsync(IEnumerable<T> data, CancellationToken cancellationToken);

    /// <summary>
    /// Writes the JSON node under the named metadata property of every document that matches the
    /// filter.
    /// </summary>
    Task<long> UpdateMetadataAsync(Expression<Func<T, bool>> filter, string property,
        JsonNode metadata, CancellationToken cancellationToken);
    
    /// <summary>
    /// The tag value may be null; like the other filtered writes, it returns a Task of long.
    /// </summary>
    Task<long> SetMetadataTagAsync(Expression<Func<T, bool>> filter, string key,
        string? value, CancellationToken cancellationToken);
	
    /// <summary>
    /// This overload names the field by an expression, so the value type is checked at compile
    /// time; the next overload names it by string and accepts a null value.
    /// </summary>
    Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter, Expression<Func<T, TField>> field,
        TField newValue, CancellationToken cancellationToken);
    
    Task<long> SetPropertyAsync<TField>(Expression<Func<T, bool>> filter, string propertyName, TField? newValue,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// Removes the named property from documents that match the filter.
    /// </summary>
    Task<long> RemovePropertyAsync(Expression<Func<T, bool>> filter, string propertyName,
        CancellationToken cancellationToken);

    Task<long> DeleteAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);

    /// <summary>
    /// UpdateAsync and SynchronizeAsync each take one model or a sequence of models and return a
    /// long.
    /// </summary>
    Task<long> UpdateAsync(T data,  CancellationToken cancellationToken);
    
    Task<long> UpdateAsync(IEnumerable<T> data,  CancellationToken cancellationToken);

    Task<long> SynchronizeAsync(T data,  CancellationToken cancellationToken);

    Task<long> SynchronizeAsync(IEnumerable<T> data, CancellationToken cancellationToken);
}
