/*
 * Wraps one cache entry as a 64-bit counter that can be read, set, stepped up or down, or deleted.
 * CreateAsync is the only way to build an instance, and it stores 0 under the key when no value is
 * there yet. Reads and writes go through the hash-set abstraction, while ResetAsync deletes
 * through the database. Enumerating reads the current value and then increments it, repeating
 * until cancellation.
 */
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

/// <summary>
/// A cached integer type.
/// </summary>
public sealed class CachedIntegerAsync : IAsyncEnumerable<long>
{
    private readonly string _key;
    private readonly ICacheDatabase _database;
    private readonly ICacheHashSet _cacheSet;

    private CachedIntegerAsync(ICacheDatabase database, ICacheHashSet cacheSet, string key)
    {
        _database = database ?? throw new ArgumentNullException(nameof(database));
        _cacheSet = cacheSet ?? throw new ArgumentNullException(nameof(cacheSet));
        _key = key ?? throw new ArgumentNullException(nameof(key));
    }

    /// <summary>
    /// Checks for the key before writing so that an existing value is kept and only a missing one
    /// starts at 0.
    /// </summary>
    public static async Task<CachedIntegerAsync> CreateAsync(ICacheDatabase database, ICacheHashSet cacheSet, string key)
    {
        var instance = new CachedIntegerAsync(database, cacheSet, key);

        // Ensure a default value exists without fetching the existing value
        var keyExists = await cacheSet.ContainsKeyAsync(key).ConfigureAwait(false);
        if (!keyExists)
            await cacheSet.SetValueAsync(key, 0L).ConfigureAwait(false);

        return instance;
    }

    /// <summary>
    /// An empty or whitespace stored value reads as 0, and other text is parsed with invariant
    /// culture, so a non-numeric value throws FormatException.
    /// </summary>
    public async Task<long> GetValueAsync(CancellationToken cancellationToken)
    {
        var result = await _cacheSet.GetValueAsync(_key, cancellationToken).ConfigureAwait(false);

        return string.IsNullOrWhiteSpace(result)
            ? 0L
            : long.Parse(result, System.Globalization.CultureInfo.InvariantCulture);
    }

    public Task SetValueAsync(long value, CancellationToken cancellationToken) =>
        _cacheSet.SetValueAsync(_key, value, cancellationToken: cancellationToken);

    public Task<long> IncrementAsync(CancellationToken cancellationToken) =>
        _cacheSet.IncrementAsync(_key, cancellationToken: cancellationToken);

    public Task<long> DecrementAsync(CancellationToken cancellationToken) =>
        _cacheSet.DecrementAsync(_key, cancellationToken: cancellationToken);

    public Task ResetAsync(CancellationToken cancellationToken) =>
        _database.DeleteByKey(_key, false, cancellationToken);

    /// <inheritdoc />
    public async IAsyncEnumerator<long> GetAsyncEnumerator(CancellationToken cancellationToken = default)
    {
        // The loop ends only on cancellation. Each pass reads the value again before incrementing,
        // so a change made by another writer shows up in the next yielded number.
        while (!cancellationToken.IsCancellationRequested)
        {
            yield return await GetValueAsync(cancellationToken).ConfigureAwait(false);
            await IncrementAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
