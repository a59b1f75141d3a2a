/*
 * Hands out the upsert repository chosen by the entity type argument.
 */
namespace Weltetor.Wildcat.Shared.Models;


public interface IUpsertRepositoryFactory
{
	IUpsertRepository GetRepository<TEntity>();
}
