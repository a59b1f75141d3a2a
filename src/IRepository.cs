/*
 * Write-side contract for aggregate roots. Mutators return the repository, so calls chain.
 * GetByIdAsync takes a useLocal flag that defaults to false.
 */
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared;

public interface IRepository<TEntity> where TEntity : IAggregateRoot
{
    IRepository<TEntity> Add(TEntity entity);
    IRepository<TEntity> AddRange(IEnumerable<TEntity> entities);

    IRepository<TEntity> Update(TEntity entity);
    IRepository<TEntity> Remove(TEntity entity);
    IRepository<TEntity> RemoveRange(IEnumerable<TEntity> entities);

    Task<TEntity> GetByIdAsync(Guid id, CancellationToken cancellationToken, bool useLocal = false);
}
