/*
 * The factory returns an upsert repository per entity type. Upsert applies an envelope and returns
 * aggregate roots.
 */
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.MessageQueue;
public interface IUpsertRepositoryFactory
{
    IUpsertRepository GetRepository<TEntity>();
}

public interface IUpsertRepository
{
    Task<IReadOnlyCollection<IAggregateRoot>> Upsert(IEnvelope envelope, CancellationToken cancellationToken);
}
