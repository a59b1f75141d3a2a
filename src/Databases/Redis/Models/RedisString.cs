/*
 * Exposes one cached string value that lives either in its own Redis key or in a single field of a
 * Redis hash, chosen by which constructor built the instance. Each operation checks KeyType and
 * then runs either the native string command or a hash command. Where Redis has no hash equivalent
 * (append, substring, set-range), it reads the field, edits it in .NET and writes it back. Two Lua
 * scripts provide get-and-set and set-if-missing for hash fields in one server call. After most
 * writes, RefreshExpire reapplies the configured TTL to the whole key, so a field in a hash renews
 * the expiry of its entire hash.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;


/// <summary>
/// Represents a Redis string or a field in a Redis hash.
/// If configured to behave like a string, all standard Redis string
/// operations (SET, GET) will be performed on the string value.
/// If the instance is of type HashString (as per provided in the constructor),
/// any string operation is applied over the instance's associated hash field.
/// Note that hash fields cannot be expired (as hash themselves cannot be).
/// </summary>
public class RedisString : ICacheString
{
    /// <summary>
    /// Returns the field's previous value, or nil when it was absent, and writes the new value only
    /// when replace is '1' or the field was missing. For example, with the field absent and replace
    /// false, it runs HSET and returns nil, which the caller sees as null. A C# true is sent as 1,
    /// which matches '1' in Lua.
    /// </summary>
    private static readonly LuaScript _getSetHashValue = LuaScript.Prepare(@"
            local key = @key
            local field = @field
            local value = @value
            local val = redis.call('HGET', key, field)
            if @replace == '1' or not val then
                redis.call('HSET', key, field, value)
            end
            return val");

    // Add with replace=true: HSET (always overwrites)
    // Add with replace=false: HSETNX (only sets if field doesn't exist), then HGET
    private static readonly LuaScript _atomicSetHash = LuaScript.Prepare(@"
            local key = @key
            local field = @field
            local value = @value

            if @replace == '1' then
                redis.call('HSET', key, field, value)
                return value
            end

            redis.call('HSETNX', key, field, value)
            return redis.call('HGET', key, field)");

    /// <summary>
    /// Redis key of the string, or of the hash that owns the field; every command targets it.
    /// </summary>
    private readonly string? _key;
    /// <summary>
    /// Field name inside the hash; stays null for plain string instances.
    /// </summary>
    private readonly string? _subKey;
    private readonly IDatabase _database;
    /// <summary>
    /// Expiry applied on writes; null means writes never set or renew a TTL.
    /// </summary>
    private readonly TimeSpan? _ttl;

    internal RedisString(
        IDatabase database,
        string key,
        TimeSpan? timeout
    )
    {
        _database = database;
        _key = key;
        _ttl = timeout;
        KeyType = CacheKeyTypes.String;
    }

    /// <summary>
    /// Creates a RedisString of HashString type. This is mean for accessing the value of a specific field in a Redis hash.
    /// </summary>
    internal RedisString(
        IDatabase database,
        string key,
        TimeSpan? timeout,
        string subKey
    )
    {
        _database = database;
        _key = key;
        _ttl = timeout;
        _subKey = subKey;
        KeyType = CacheKeyTypes.HashString;
    }

    /// <summary>
    /// Returns the key of the hash, not the field, for HashString instances.
    /// </summary>
    public string Key => _key!;
    public CacheKeyTypes KeyType { get; }

    public async Task<long> AppendValueAsync(string value, bool fireAndForget = true)
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            // No native HASH string append; emulate:
            RedisValue v = await _database.HashGetAsync(_key!, _subKey!).ConfigureAwait(false);
            // A missing field counts as empty, so appending "b" to a field that does not exist
            // stores "b".
            string newValue = (v.IsNullOrEmpty ? string.Empty : v.ToString()) + value;
            await _database
                .HashSetAsync(_key!, _subKey!, newValue, flags: fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None).ConfigureAwait(false);
            RefreshExpire();
            // A fire-and-forget write gives no reply, so 0 is returned instead of the new length.
            return fireAndForget ? 0 : newValue.Length;
        }
        try
        {
            return await _database.StringAppendAsync(_key!, value, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None).ConfigureAwait(false);
        }
        finally
        {
            // The finally block renews expiry even when the append throws.
            RefreshExpire();
        }
    }

    public async Task<long> DecrementValueAsync(long step = 1)
    {
        try
        {
            if (KeyType == CacheKeyTypes.HashString)
            {
                // HINCRBY with a negated step has the same effect as decrementing.
                return await _database.HashDecrementAsync(_key!, _subKey!, step).ConfigureAwait(false);
            }

            return await _database.StringDecrementAsync(_key!, step).ConfigureAwait(false);
        }
        finally
        {
            RefreshExpire();
        }
    }

    public Task<bool> ExistsAsync() =>
        KeyType == CacheKeyTypes.HashString
            ? _database.HashExistsAsync(_key!, _subKey!)
            : _database.KeyExistsAsync(_key!);

    /// <summary>
    /// Reads the expiry of the whole key, which for a hash field is the expiry of its hash.
    /// </summary>
    public Task<DateTime?> GetExpireTimeAsync() => _database.KeyExpireTimeAsync(_key!);

    public Task SetExpireTimeAsync(TimeSpan? ttl) => _database.KeyExpireAsync(_key!, ttl);

    public async Task<string?> GetValueAsync()
    {
        RedisValue v = KeyType == CacheKeyTypes.HashString
            ? await _database.HashGetAsync(_key!, _subKey!).ConfigureAwait(false)
            : await _database.StringGetAsync(_key!).ConfigureAwait(false);

        // An empty stored value is treated the same as a missing one, so both return null.
        return v.IsNullOrEmpty ? null : v.ToString();
    }

    public async Task<long> GetLongAsync()
    {
        string? s = await GetValueAsync();
        // A missing value reads as 0. Text that is not a whole number makes long.Parse throw.
        return s == null ? 0 : long.Parse(s);
    }

    public async Task<long> IncrementValueAsync(long step = 1)
    {
        try
        {
            if (KeyType == CacheKeyTypes.HashString)
            {
                return await _database.HashIncrementAsync(_key!, _subKey!, step).ConfigureAwait(false);
            }

            return await _database.StringIncrementAsync(_key!, step).ConfigureAwait(false);
        }
        finally
        {
            RefreshExpire();
        }
    }

    public async Task<bool> SetValueAsync(string value, bool replaceIfExists = true, bool fireAndForget = true)
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            CommandFlags flags = fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None;
            if (replaceIfExists)
            {
                // Always overwrite
                await _database
                    .HashSetAsync(_key!, _subKey!, value, When.Always, flags).ConfigureAwait(false);
                // When fire-and-forget is set there is no confirmation, so the method returns
                // false here.
                RefreshExpire();
                // FireAndForget returns false immediately since there's no confirmation
                return !fireAndForget;
            }

            // Only write if field does not already exist
            bool set = await _database
                .HashSetAsync(_key!, _subKey!, value, When.NotExists, flags).ConfigureAwait(false);
            // Expiry is renewed when the field was written. Under fire-and-forget the returned
            // flag carries no confirmation, so expiry is renewed regardless.
            if (set || fireAndForget)
            {
                RefreshExpire();
            }

            return set;
        }

        // The TTL is passed straight to SET, so this path does not need RefreshExpire.
        return await _database.StringSetAsync(
            _key,
            value,
            _ttl,
            replaceIfExists ? When.Always : When.NotExists,
            fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None
        ).ConfigureAwait(false);
    }

    public async Task<string?> SetGetValueAsync(string value, bool replaceIfExists = true)
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            var result = (string?)await _database.ScriptEvaluateAsync(
                _getSetHashValue,
                new { key = (RedisKey)_key!, field = (RedisValue)_subKey!, value = (RedisValue)value, replace = (RedisValue)replaceIfExists })
                .ConfigureAwait(false);
            // Expiry is renewed whether or not the script wrote the field.
            RefreshExpire();
            return result;
        }

        RedisValue res = await _database.StringSetAndGetAsync(
            _key!,
            value,
            _ttl,
            when: replaceIfExists ? When.Always : When.NotExists
        ).ConfigureAwait(false);
        // Returns the previous value; null means the key did not exist before. The TTL was already
        // set by the SET command itself.
        if (res.IsNull)
        {
            return null;
        }
        RefreshExpire();
        return res.ToString();
    }

    public async Task<long> GetLengthAsync()
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            RedisValue v = await _database.HashGetAsync(_key!, _subKey!).ConfigureAwait(false);
            return v.IsNullOrEmpty ? 0 : v.ToString().Length;
        }

        return await _database.StringLengthAsync(_key!).ConfigureAwait(false);
    }

    public async Task<string> GetSubstringAsync(long start, long end)
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            // emulate substring for hash field
            RedisValue v = await _database.HashGetAsync(_key!, _subKey!).ConfigureAwait(false);
            if (v.IsNullOrEmpty)
            {
                return string.Empty;
            }

            string s = v.ToString();
            int len = s.Length;
            // Negative indexes count back from the end, as in Redis GETRANGE. With "hello", start
            // -3 and end -1: s0 is max(5-3,0)=2, e0 is max(5-1,-1)=4, and the result is "llo".
            int s0 = (int)(start < 0 ? Math.Max(len + start, 0) : Math.Min(start, len));
            int e0 = (int)(end < 0 ? Math.Max(len + end, -1) : Math.Min(end, len - 1));
            // An inverted or out-of-range span returns an empty string instead of throwing.
            return s0 > e0 ? string.Empty : s.Substring(s0, e0 - s0 + 1);
        }

        return (await _database.StringGetRangeAsync(_key!, start, end).ConfigureAwait(false)).ToString();
    }

    public async Task<long> SetSubstringAsync(long offset, string value, bool fireAndForget = true)
    {
        if (KeyType == CacheKeyTypes.HashString)
        {
            // emulate substring overwrite for hash field
            RedisValue existing = await _database.HashGetAsync(_key!, _subKey!).ConfigureAwait(false);
            string current = existing.IsNullOrEmpty ? string.Empty : existing.ToString();
            int offset0 = (int)offset;
            int endPos = offset0 + value.Length;
            if (current.Length < endPos)
            {
                // Pads with NUL characters, as Redis SETRANGE pads with zero bytes. For example,
                // with "abc", offset 5 and "xy", the padded value is "abc\0\0" extended to length
                // 7, and the result is "abc\0\0xy".
                current = current.PadRight(endPos, '\0');
            }

            char[] chars = current.ToCharArray();
            for (int i = 0; i < value.Length; i++)
            {
                chars[offset0 + i] = value[i];
            }

            string newValue = new string(chars);
            await _database
                .HashSetAsync(_key!, _subKey!, newValue, flags: fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None).ConfigureAwait(false);
            RefreshExpire();
            // Returns the new length (7 in that example) only when a reply is awaited.
            return fireAndForget ? 0 : newValue.Length;
        }

        try
        {
            return (long)(await _database.StringSetRangeAsync(_key!, offset, value, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None).ConfigureAwait(false));
        }
        finally
        {
            RefreshExpire();
        }
    }

    /// <summary>
    /// For hash instances only the field is removed, and the rest of the hash is kept.
    /// </summary>
    public Task DeleteAsync(bool fireAndForget = true) =>
        KeyType == CacheKeyTypes.HashString
            ? _database.HashDeleteAsync(_key!, _subKey!, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None)
            : _database.KeyDeleteAsync(_key!, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None);

    public async Task<Guid> GenerateGuidAsync(bool replaceIfExists = false)
    {
        var newGuid = Guid.NewGuid();
        // With replaceIfExists false, AtomicSetAsync returns any GUID already stored, so repeated
        // calls on the same key agree on one value.
        string? guidString = await AtomicSetAsync(newGuid.ToString(), replaceIfExists).ConfigureAwait(false);
        if (Guid.TryParse(guidString, out Guid parsedGuid))
        {
            return parsedGuid;
        }

        // The stored value wasn't a valid GUID.
        // We'll generate a fresh GUID and try once more with forced overwrite.
        newGuid = Guid.NewGuid();
        // This overwrite runs only when the stored text did not parse as a GUID.
        await AtomicSetAsync(newGuid.ToString(), replaceIfExists: true).ConfigureAwait(false);
        return newGuid;
    }

    public async Task<Guid?> GetGuidAsync()
    {
        var guidString = await GetValueAsync().ConfigureAwait(false);
        if (guidString == null)
        {
            return null;
        }
        // Text that does not parse as a GUID gives null, the same result as a missing value.
        return Guid.TryParse(guidString, out Guid parsedGuid) ? parsedGuid : null;
    }

    /// <summary>
    /// Loops until the token is cancelled. Each step yields the current value and then increments
    /// it, so a stored 5 yields 5 and leaves 6 behind. A missing value yields 0 first.
    /// </summary>
    public async IAsyncEnumerable<long> GetCounter([EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            yield return await GetLongAsync().ConfigureAwait(false);
            await IncrementValueAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns the value that is stored after the call: the new value when it was written, or the
    /// existing one when replaceIfExists is false and a value was already there.
    /// </summary>
    public async Task<string?> AtomicSetAsync(string value, bool replaceIfExists = true)
    {
        string? result;
        if (KeyType == CacheKeyTypes.HashString)
        {
            result = (string?)await _database.ScriptEvaluateAsync(
                _atomicSetHash,
                new { key = (RedisKey)_key!, field = (RedisValue)_subKey!, value = (RedisValue)value, replace = (RedisValue)replaceIfExists }).ConfigureAwait(false);
        }
        else if (replaceIfExists)
        {
            // SET always overwrites — simple and atomic
            await _database.StringSetAsync(_key!, value).ConfigureAwait(false);
            // Plain SET also clears any existing TTL. RefreshExpire below applies the configured
            // one again.
            result = value;
        }
        else
        {
            // SETNX semantics: only write if key doesn't exist; the previous value is returned if it existed
            RedisValue stored = await _database.StringSetAndGetAsync(
                _key!,
                value,
                when: When.NotExists
            ).ConfigureAwait(false);
            // A null reply means no previous value existed, so the NX write went through and the
            // new value is now stored.
            result = stored.IsNull ? value : stored.ToString();
        }

        RefreshExpire();
        return result;
    }

    #region JSON related
    public async Task<JsonValue?> GetJsonAsync()
    {
        var value = await GetValueAsync().ConfigureAwait(false);
        if (value == null)
        {
            return null;
        }
        try
        {
            var jsonNode = System.Text.Json.Nodes.JsonNode.Parse(value);
            // JsonNode.Parse returns JsonObject or JsonArray for objects and arrays, so the cast
            // gives null for them. Only scalar JSON values come back from this method.
            return jsonNode as JsonValue;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public async Task<JsonValue> SetJsonAsync(JsonValue jsonValue, bool replaceIfExists = true, bool fireAndForget = true)
    {
        var result = await SetValueAsync(jsonValue.ToJsonString(), replaceIfExists, fireAndForget).ConfigureAwait(false);
        // The given value is returned when the write is not awaited or was confirmed. Otherwise
        // the stored JSON is read back.
        bool returnSetValue = fireAndForget || result == true;
        return returnSetValue ? jsonValue : (await GetJsonAsync().ConfigureAwait(false))!;
    }

    public async Task<T?> GetJsonAsync<T>()
    {
        string? json = await GetValueAsync().ConfigureAwait(false);
        if (json == null)
        {
            return default;
        }
        try
        {
            // Both the serializer and this method use the shared RedisJsonSerializerSettings
            // options, so stored text round-trips between them. Malformed JSON gives default.
            return JsonSerializer.Deserialize<T>(json, RedisJsonSerializerSettings.SystemTextJson);
        }
        catch (JsonException)
        {        
            return default;
        }
    }

    public async Task SetJsonAsync(object value, bool replaceIfExists = true, bool fireAndForget = true)
    {
        var json = JsonSerializer.Serialize(value, RedisJsonSerializerSettings.SystemTextJson);
        await SetValueAsync(json, replaceIfExists, fireAndForget).ConfigureAwait(false);
    }

    #endregion

    /// <summary>
    /// Sends EXPIRE as fire-and-forget without awaiting it. The TTL always applies to the whole
    /// key, including every field of a hash.
    /// </summary>
    private void RefreshExpire()
    {
        if (_ttl is null)
        {
            return;
        }
        _database.KeyExpireAsync(_key, _ttl, CommandFlags.FireAndForget);
    }
}
