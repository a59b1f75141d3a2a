/*
 * Opens typed cache structures by key: list, hash, set, JSON and string. It also offers key
 * queries, pattern deletes, expiry control and key enumeration. Most accessors come in a plain
 * form and a Global form, and key-level methods take isGlobalKey, so the caller states the scope
 * of every key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheDatabase
{
    string RootKey { get; }

    /// <summary>
    /// The list, set, JSON and global hash accessors require timeToLive. GetHashSet and both string
    /// accessors default it to null.
    /// </summary>
    ICacheList GetListGlobal(string key, TimeSpan? timeToLive);
    ICacheList GetList(string key, TimeSpan? timeToLive);

    ICacheHashSet GetHashSet(string key, TimeSpan? timeToLive = null);
    ICacheHashSet GetHashSetGlobal(string key, TimeSpan? timeToLive);

    ICacheSet GetSet(string key, TimeSpan? timeToLive);
    ICacheSet GetSetGlobal(string key, TimeSpan? timeToLive);

    ICacheJson GetJson(string key, TimeSpan? timeToLive);
    ICacheJson GetJsonGlobal(string key, TimeSpan? timeToLive);

    IKeyMetadata GetKeyMetadata(string key, bool isGlobalKey);

    /// <summary>
    /// The pattern methods take no isGlobalKey flag, unlike the key-based methods below.
    /// </summary>
    Task<long> GetCountByPatternAsync(string pattern, CancellationToken cancellationToken);

    Task<bool> Any(string pattern, CancellationToken cancellationToken);

    Task<long> DeleteByPattern(string pattern, bool fireAndForget, CancellationToken cancellationToken);
    /// <summary>
    /// fireAndForget defaults to true here, but it must be passed explicitly to DeleteByPattern and
    /// DeleteByKeys.
    /// </summary>
    Task<bool> DeleteByKey(string key, bool isGlobalKey, bool fireAndForget = true);
    Task<long> DeleteByKeys(string[] keys, bool isGlobalKey, bool fireAndForget, CancellationToken cancellationToken);

    ICacheString GetString(string key, TimeSpan? timeToLive = null);
    ICacheString GetGlobalString(string key, TimeSpan? timeToLive = null);

    Task<bool> IsExistAsync(string key, bool isGlobalKey);

    Task<TimeSpan?> GetExpireTimeAsync(string key, bool isGlobalKey = false);

    /// <summary>
    /// The defaults stream every key in the non-global scope, since the pattern is "*" and
    /// isGlobalKey is false.
    /// </summary>
    IAsyncEnumerable<string> GetAllKeys(string pattern = "*", bool isGlobalKey = false, CancellationToken cancellationToken = default);
    Task<CacheKeyTypes> GetCacheKeyTypeAsync(string key, bool isGlobalKey);
    Task SetExpireAsync(string key, TimeSpan? timeSpan, bool isGlobalKey = false);
}
