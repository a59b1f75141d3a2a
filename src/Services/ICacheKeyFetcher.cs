/*
 * Lists the entity types it handles and maps an updated entity to cache keys.
 */
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.Services;

public interface ICacheKeyFetcher
{
    IEnumerable<Type> GetEntityTypes();
    IEnumerable<string> GetKeysForType(IEntity updatedEntity);
}
