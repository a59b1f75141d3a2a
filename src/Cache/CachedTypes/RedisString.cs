/*
 * Wraps a single Redis string key, reading from the server on every access to Value and writing
 * through immediately. A null write deletes the key, and a non-null write stores it with the
 * optional time-to-live. Every conversion, comparison and hash goes through Value, so each one
 * costs a round trip and sees the server's current value. The async methods mirror the sync ones.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Newtonsoft.Json.Linq;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

/// <summary>
/// Represents a string value stored in Redis, providing type-safe access.
/// </summary>
/// <remarks>RedisString encapsulates Redis string operations and provides direct implicit conversions to .NET primitive types such as string, long, double, and bool. All changes made to the Value property are immediately written to Redis. Changes made to a RedisString instance are only persisted to Redis and do not propagate to any other in-memory or cached copies elsewhere in the system.</remarks>
public class RedisString : ICacheString
{
    private readonly IDatabase _database;
    private readonly string _key;
    private readonly TimeSpan? _ttl;

    internal RedisString(IDatabase database, string key, TimeSpan? timeToLive)
    {
        _database = database;
        _key = key;
        _ttl = timeToLive;
    }

    public string? Value
    {
        get
        {
            var value = _database.StringGet(_key);
            return value.IsNull ? null : value.ToString();
        }
        set
        {
            if (value == null)
            {
                _database.KeyDelete(_key);
                return;
            }

            // With a ttl, each set restarts the expiry at the full duration. A plain SET clears
            // any expiry the key already had.
            if (_ttl.HasValue)
                _database.StringSet(_key, value, _ttl.Value);
            else
                _database.StringSet(_key, value);
        }
    }
    public long Length => _database.StringLength(_key);

    public bool Exists => _database.KeyType(_key) == RedisType.String;

    public DateTime? ExpireTime => _database.KeyExpireTime(_key);

    public CacheKeyTypes KeyType => CacheKeyTypes.Primitive;

    #region Operators

    public static implicit operator string?(RedisString redisString) => redisString.Value;

    /// <summary>
    /// A missing key yields a null Value, which Parse rejects with an exception. The conversion
    /// never returns a default.
    /// </summary>
    public static implicit operator long(RedisString redisString) => long.Parse(redisString.Value!);

    public static implicit operator double(RedisString redisString) => double.Parse(redisString.Value!);

    public static implicit operator bool(RedisString redisString) => bool.Parse(redisString.Value!);

    public static implicit operator JToken(RedisString redisString) => JToken.Parse(redisString.Value!);
    
    /// <summary>
    /// Compares current server values rather than keys, so two different keys holding the same text
    /// are equal. Two missing keys both read null and so are also equal.
    /// </summary>
    public static bool operator ==(RedisString? a, RedisString? b)
    {
        var aValue = a?.Value;
        var bValue = b?.Value;
        return aValue == bValue;
    }

    public static bool operator !=(RedisString? a, RedisString? b) => !(a == b);

    #endregion

    public void Append(string? text)
    {
        _database.StringAppend(_key, text);
        // The expiry is reset after the append, so an append on a new key still gets the ttl.
        if (_ttl.HasValue) _database.KeyExpire(_key, _ttl.Value);
    }

    public override string? ToString() => Value;

    /// <summary>
    /// The hash follows the stored value, so it changes whenever the key is rewritten.
    /// </summary>
    public override int GetHashCode() => Value?.GetHashCode() ?? 0;

    /// <summary>
    /// Against anything other than a RedisString, Value is compared directly, so a RedisString
    /// equals a plain string with the same text.
    /// </summary>
    public override bool Equals(object? obj) => obj is RedisString other ? this == other : object.Equals(Value, obj);

    public async Task<bool> ExistsAsync() => await _database.KeyTypeAsync(_key).ConfigureAwait(false) == RedisType.String;

    public Task<DateTime?> GetExpireTimeAsync() => _database.KeyExpireTimeAsync(_key);

    public async Task<long?> GetLengthAsync()
    {
        var rv = await _database.StringLengthAsync(_key).ConfigureAwait(false);
        return rv;
    }

    public async Task<string?> GetValueAsync(CancellationToken cancellationToken)
    {
        // WaitAsync only stops the wait on cancellation. The command already sent may still
        // complete on the server.
        var value =
            await _database.StringGetAsync(_key).WaitAsync(cancellationToken).ConfigureAwait(false);
        return value.IsNull ? null : value.ToString();
    }

    public async Task SetValueAsync(string? value, CancellationToken cancellationToken)
    {
        if (value == null)
        {
            await _database.KeyDeleteAsync(_key).WaitAsync(cancellationToken).ConfigureAwait(false);
            return;
        }

        if (_ttl.HasValue)
            await _database.StringSetAsync(_key, value, _ttl.Value).WaitAsync(cancellationToken).ConfigureAwait(false);
        else
            await _database.StringSetAsync(_key, value).WaitAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task AppendAsync(string? text, CancellationToken cancellationToken)
    {
        await _database.StringAppendAsync(_key, text).WaitAsync(cancellationToken).ConfigureAwait(false);
        if (_ttl.HasValue)
            await _database.KeyExpireAsync(_key, _ttl.Value).WaitAsync(cancellationToken).ConfigureAwait(false);
    }
}
