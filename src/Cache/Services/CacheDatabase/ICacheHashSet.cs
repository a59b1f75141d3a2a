/*
 * Wraps one cached hash of string fields and values. It offers single-field reads and writes, bulk
 * add and lookup, whole-hash reads and async enumeration of every pair.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheHashSet : IAsyncEnumerable<KeyValuePair<string, string>>, ICacheObject
{
    Task<bool> ContainsKeyAsync(string key);
    Task<string> GetValueAsync(string key);
    /// <summary>
    /// replaceIfExists defaults to true; pass false to ask that an existing field is not
    /// overwritten.
    /// </summary>
    Task SetValueAsync(string key, string data, bool replaceIfExists = true);
    Task RemoveAsync(string key);
    Task<int> AddMultipleAsync(IEnumerable<KeyValuePair<string,string>> items);
    Task<long> GetLengthAsync();
    /// <summary>
    /// GetAllAsync returns the whole hash as one dictionary, while ScanEntriesAsync streams the
    /// entries and can filter them by pattern.
    /// </summary>
    Task<IReadOnlyDictionary<string, string>> GetAllAsync(CancellationToken cancellationToken);
    Task<List<string>> GetValuesAsync(IEnumerable<string> keys);
    Task<IReadOnlyDictionary<string,string>> GetKeyValuePairsAsync(IEnumerable<string> keys);
    Task<string> GetSetValueAsync(string key, string value);
    /// <summary>
    /// Streams entries via cursor-based SCAN. Safe for hashes of any size.
    /// </summary>
    IAsyncEnumerable<KeyValuePair<string, string>> ScanEntriesAsync(string pattern = "*", CancellationToken cancellationToken = default);
    ICacheString GetString(string key);
}
