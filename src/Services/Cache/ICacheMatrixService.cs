namespace Weltetor.Wildcat.Shared.Services.Cache;

/// <summary>
/// Provides methods and properties to interact with the cache matrix, specifically for caching entities.
/// </summary>
public interface ICacheMatrixService
{
    /// <summary>
    /// Gets the master cache matrix, which contains the relationship between cacheable entities, their associated cache keys,
    /// and the attached entities.
    /// </summary>
    IReadOnlyDictionary<Type, HashSet<Type>> MasterCacheMatrix { get; }

    /// <summary>
    /// Gets the cache matrix, which maps cacheable entities to their attached entities for caching purposes.
    /// </summary>
    IReadOnlyDictionary<Type, HashSet<Type>> CacheMatrix { get; }
    
    /// <summary>
    /// Maps each type to the key fetchers used to find the cache keys that belong to it.
    /// </summary>
    IReadOnlyDictionary<Type, ICacheKeyFetcher[]> KeyFetcherMatrix { get; }
}
