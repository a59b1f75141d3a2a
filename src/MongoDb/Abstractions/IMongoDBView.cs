/*
 * Read-only access to a MongoDB view of DTOs: LINQ querying with an optional timeout, filtered
 * lookups, paging, counting, existence checks and distinct field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Dtos;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDBView<T> where T : IDto
{
	IQueryable<T> AsQueryable(TimeSpan? timeout);

	Task<T?> FirstOrDefaultAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);
	/// <summary>
	/// Matches stream back as an async sequence, and the token defaults to none, so a caller can
	/// omit it.
	/// </summary>
	IAsyncEnumerable<T> WhereAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken = default);
	
	/// <summary>
	/// Three overloads combine a filter with nullable skip and limit values, or use either one
	/// alone.
	/// </summary>
	Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);
	Task<IReadOnlyList<T>> ToListAsync(Expression<Func<T, bool>> filter, int? skip, int? limit, CancellationToken cancellationToken);
	Task<IReadOnlyList<T>> ToListAsync(int? skip, int? limit, CancellationToken cancellationToken);
	Task<long> CountAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);
	
	Task<bool> AnyAsync(Expression<Func<T, bool>> filter, CancellationToken cancellationToken);

	/// <summary>
	/// Takes the driver's FieldDefinition and FilterDefinition types instead of the LINQ
	/// expressions that the other methods use.
	/// </summary>
	Task<IReadOnlyList<TField>> DistinctAsync<TField>(FieldDefinition<T, TField> field, FilterDefinition<T> filter,
		CancellationToken cancellationToken);
}
