/*
 * Builds cache key strings for a given type, either from a key or from a template plus arguments.
 * GenerateKeysAsync returns its keys in a dictionary indexed by TKey. PrefixMasterCacheKeyAsync
 * turns an existing key into a new string.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public interface ICacheKeyService
{
    Task<string> GenerateKeyAsync(string key, Type type, CancellationToken cancellationToken);
    Task<string> GenerateKeyAsync(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken);
    Task<Dictionary<TKey, string>> GenerateKeysAsync<TKey>(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken);
    Task<string> PrefixMasterCacheKeyAsync(string cacheKey, Type type, CancellationToken cancellationToken);
}
