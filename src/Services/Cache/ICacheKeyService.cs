/*
 * Builds cache key strings, either from a single key or from a template plus arguments, with each
 * form scoped by a Type. It can also prefix an existing key with a master cache key.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache;

public interface ICacheKeyService
{
    Task<string> GenerateKeyAsync(string key, Type type, CancellationToken cancellationToken);
    Task<string> GenerateKeyAsync(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken);
    /// <summary>
    /// Produces one key string for each TKey and returns them in a dictionary keyed by TKey.
    /// </summary>
    Task<Dictionary<TKey, string>> GenerateKeysAsync<TKey>(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken);
    Task<string> PrefixMasterCacheKeyAsync(string cacheKey, Type type, CancellationToken cancellationToken);
}
