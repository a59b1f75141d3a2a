/*
 * Builds cache key strings in three steps. A composite-format template is filled with sanitized
 * arguments. If the type carries a Redis DatabaseModelProperties attribute, the key is then
 * prefixed with a GUID tied to its master key, and finally with the collection name. Each master
 * key's GUID comes through the "MasterCacheKeys" hash set, and the pending task is memoized in a
 * dictionary under a lock so concurrent callers share one lookup. A wait that throws, including on
 * cancellation, evicts that task so a later call starts a fresh lookup.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services;
namespace Weltetor.Wildcat.Shared.Databases.Redis.Services;

public class RedisCacheKeyService : ICacheKeyService
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly Dictionary<string, Task<Guid>> _masterKeyGuidTaskCache;
    private readonly object _masterKeyGuidTaskCacheLock = new();
    public RedisCacheKeyService(ICacheDatabase cacheDatabase)
    {
        _cacheDatabase = cacheDatabase;
        _masterKeyGuidTaskCache = new Dictionary<string, Task<Guid>>(StringComparer.Ordinal);
    }
    
    public async Task<string> GenerateKeyAsync(string key, Type type, CancellationToken cancellationToken)
    {
        return await GenerateKeyAsync(key, Array.Empty<object>(), type, cancellationToken);
    }
    public async Task<string> GenerateKeyAsync(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken)
    {
        string cacheKey = GenerateKey(keyTemplate, arguments);
        DatabaseModelPropertiesAttribute? databaseModelProperties =  type.GetDatabaseAttributeByType(DatabaseType.Redis);
        if (databaseModelProperties != null)
        {
            if (!string.IsNullOrEmpty(databaseModelProperties.MasterKey))
            {
                // cache the master key guid with a task
                // lock the cache to prevent race conditions
                cacheKey = await PrefixMasterCacheKeyAsync(databaseModelProperties.MasterKey, cacheKey,  cancellationToken);
            }
            // The collection name is applied last, so it ends up outermost. For example,
            // collection "users", GUID G and key "42" give "users:MK:G:42".
            if (!string.IsNullOrEmpty(databaseModelProperties.CollectionName))
            {
                // add collection name
                cacheKey = $"{databaseModelProperties.CollectionName}:{cacheKey}";
            }
        }

        return cacheKey;
    }

    /// <summary>
    /// Applies only the master-key prefix and never the collection name. Types without the
    /// attribute, or with an empty MasterKey, get the key back unchanged.
    /// </summary>
    public async Task<string> PrefixMasterCacheKeyAsync(string cacheKey, Type type, CancellationToken cancellationToken)
    {
        DatabaseModelPropertiesAttribute? databaseModelProperties =  type.GetDatabaseAttributeByType(DatabaseType.Redis);
        if (databaseModelProperties == null  || string.IsNullOrEmpty(databaseModelProperties.MasterKey))
        {
            return cacheKey;
        }
        return await PrefixMasterCacheKeyAsync(databaseModelProperties.MasterKey, cacheKey, cancellationToken);
    }

    public async Task<Dictionary<TKey, string>> GenerateKeysAsync<TKey>(string keyTemplate, object[] arguments, Type type, CancellationToken cancellationToken)
    {
        Dictionary<TKey, string> cacheKeys = new();
        // arguments[0] must be a sequence of TKey, and each element fills {0} of its own key. A
        // duplicate element makes Add throw.
        foreach (TKey wKey in (IEnumerable<TKey>) arguments[0])
        {
            // The collection expression does not spread the remaining arguments; it stores them as
            // one nested array element. GenerateKey then joins that element with "-", so trailing
            // arguments "a" and "b" fill {1} as "a-b".
            object[] wArguments = arguments.Length > 1
                ? [wKey, arguments[1..]]
                : [wKey];
            cacheKeys.Add(wKey, await GenerateKeyAsync(keyTemplate, wArguments, type, cancellationToken));
        }
        return cacheKeys;
    }

    //Supports both argument objects and auto formatting
    private string GenerateKey(string keyTemplate, object[] arguments)
    {
        // Works on a copy so the replacements below leave the caller's array untouched.
        arguments = (object[]) arguments.Clone();
        for (int wIndex = 0; wIndex < arguments.Length; wIndex++)
        {
            // A null argument becomes the literal text "null" instead of an empty slot.
            if (arguments[wIndex] == null) 
            {
                arguments[wIndex] = "null";
            }
            else if (arguments[wIndex]?.GetType() != typeof(string))
            {
                // Non-string sequences are flattened with "-", so int[] {1, 2} becomes "1-2".
                // Strings are excluded by the check above even though they are also IEnumerable.
                if (arguments[wIndex] is System.Collections.IEnumerable args)
                {
                    arguments[wIndex] = string.Join("-", args.Cast<object>());
                }
            }
            arguments[wIndex] = arguments[wIndex].ToString()!.SanitizeCacheKey();
        }

        // Throws FormatException if the template references an index beyond the supplied
        // arguments.
        return string.Format(keyTemplate, arguments);
    }

    private async Task<string> PrefixMasterCacheKeyAsync(string masterKey, string cacheKey, CancellationToken cancellationToken)
    {
        ICacheHashSet masterCache =  _cacheDatabase.GetHashSet("MasterCacheKeys");

        Task<Guid> masterKeyPrefixTask;
        // The task is created and stored before the lock is released, so a second caller for the
        // same master key reuses it instead of starting another lookup.
        lock (_masterKeyGuidTaskCacheLock)
        {
            if (!_masterKeyGuidTaskCache.TryGetValue(masterKey, out masterKeyPrefixTask!))
            {
                masterKeyPrefixTask = masterCache.GetString(masterKey).GenerateGuidAsync(replaceIfExists: false);
                _masterKeyGuidTaskCache[masterKey] = masterKeyPrefixTask;
            }
        }
        try
        {
            // WaitAsync lets this caller stop on cancellation without cancelling the shared task
            // that other callers may still await.
            Guid masterKeyPrefix = await masterKeyPrefixTask.WaitAsync(cancellationToken);
            return $"MK:{masterKeyPrefix}:{cacheKey}";
        }
        catch
        {
            lock (_masterKeyGuidTaskCacheLock)
            {
                // Removes the entry only if it is still this exact task, so a newer task stored by
                // another caller is left in place.
                if (_masterKeyGuidTaskCache.TryGetValue(masterKey, out Task<Guid>? wTask) && ReferenceEquals(wTask, masterKeyPrefixTask))
                {
                    _masterKeyGuidTaskCache.Remove(masterKey);
                }
            }

            throw;
        }
    }
}
