/*
 * Write operations for an aggregate root return the repository itself so they can be chained;
 * reading is by id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Models;

public interface IRepository<TEntity>
where TEntity : IAggregateRoot
{
	IRepository<TEntity> Add(TEntity entity);
	IRepository<TEntity> AddRange(IEnumerable<TEntity> entities);
	IRepository<TEntity> Update(TEntity entity);
	IRepository<TEntity> Remove(TEntity entity);
	IRepository<TEntity> RemoveRange(IEnumerable<TEntity> entities);
	
	/// <summary>
	/// useLocal defaults to false, and the returned entity is nullable.
	/// </summary>
	Task<TEntity?> GetByIdAsync(Guid id, CancellationToken cancellationToken, bool useLocal = false);
}
