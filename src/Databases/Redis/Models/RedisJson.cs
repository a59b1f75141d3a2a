/*
 * Wraps a single Redis key that holds a RedisJSON document and runs JSON.* commands on it through
 * StackExchange.Redis ExecuteAsync. Caller field names go through NormalizePath to become
 * "$"-rooted JSONPath strings. Replies to "$" paths come back as arrays of matches, so
 * ExtractJsonNodeResult and ExtractLongArrayResult unwrap the first match. Every write except
 * IncrementFieldAsync then calls RefreshExpire, which reapplies the optional TTL given at
 * construction. Writers that run in fire-and-forget mode (their default) return false or 0,
 * because no reply is awaited.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public class RedisJson : ICacheJson
{
    private readonly IDatabase _database;
    private readonly string _key;
    /// <summary>
    /// When null, RefreshExpire does nothing, so writes leave the key's existing expiry as it is.
    /// </summary>
    private readonly TimeSpan? _ttl;

    internal RedisJson(IDatabase database, string key, TimeSpan? timeout)
    {
        _database = database;
        _key = key;
        _ttl = timeout;
    }

    #region ICacheObject Implementation

    public string Key => _key;
    public CacheKeyTypes KeyType => CacheKeyTypes.Json;

    public Task<bool> ExistsAsync( )
    {
        return _database.KeyExistsAsync(_key);
    }

    public Task<DateTime?> GetExpireTimeAsync( )
    {
        return _database.KeyExpireTimeAsync(_key);
    }

    /// <summary>
    /// This changes only the server-side expiry and not _ttl, so the next refreshing write sets the
    /// constructor TTL again.
    /// </summary>
    public Task SetExpireTimeAsync(TimeSpan? ttl)
    {
        return _database.KeyExpireAsync(_key, ttl);
    }

    public Task DeleteAsync(bool fireAndForget = true)
    {
        // With FireAndForget the returned task completes without waiting for the server's reply,
        // so a failed delete is not reported.
        var deleteFlags = fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None;

        return _database.KeyDeleteAsync(_key, deleteFlags);
    }

    #endregion

    #region ICacheJson Implementation

    public async Task<JsonNode?> GetAsync( )
    {
        // With path "$" the reply is a JSON array of matches, so the root document is its first
        // element; a missing key gives a null reply and so a null result.
        var result = await _database.ExecuteAsync("JSON.GET", _key, "$").ConfigureAwait(false);

        return ExtractJsonNodeResult(result);
    }

    public async Task<bool> SetAsync(JsonNode? value, bool replaceIfExists = true, bool fireAndForget = true)
    {
        // Passing null deletes the whole key rather than storing JSON null, and the method reports
        // false.
        if(value == null)
        {
            await DeleteAsync(fireAndForget).ConfigureAwait(false);
            return false;
        }

        var json = value.ToJsonString();

        if(fireAndForget)
        {
            // NX makes the server skip the write when the path already exists; at "$" that means
            // the key already exists.
            object[] args = replaceIfExists ? [_key, "$", json] : [_key, "$", json, "NX"];
            await _database.ExecuteAsync("JSON.SET", args, CommandFlags.FireAndForget).ConfigureAwait(false);
            // The expiry is refreshed even though it is not known whether the write took effect.
            RefreshExpire();

            return false;
        }

        RedisResult result;
        if(replaceIfExists)
        {
            result = await _database.ExecuteAsync("JSON.SET", _key, "$", json).ConfigureAwait(false);
        }
        else
        {
            result = await _database.ExecuteAsync("JSON.SET", _key, "$", json, "NX").ConfigureAwait(false);
        }

        // JSON.SET replies "OK" on success and null when the NX condition blocks it, so an NX call
        // on an existing key returns false.
        var isSet = !result.IsNull && result.ToString() == "OK";
        if(isSet) RefreshExpire();

        return isSet;
    }

    public async Task<JsonNode?> GetFieldAsync(string field)
    {
        var result = await _database.ExecuteAsync("JSON.GET", _key, NormalizePath(field)).ConfigureAwait(false);

        return ExtractJsonNodeResult(result);
    }

    public async Task<JsonValueKind> GetFieldTypeAsync(string field)
    {
        // JSON.TYPE returns a type descriptor like "string", "number", "object", etc.
        var result = await _database.ExecuteAsync("JSON.TYPE", _key, NormalizePath(field)).ConfigureAwait(false);

        // A missing key or path gives a null reply.
        if(result.IsNull)
            return JsonValueKind.Undefined;

        RedisResult[]? rootArrayResult;
        try
        {
            // A "$" path yields one type name per match, wrapped in an array; a reply that is not
            // an array falls back to Undefined.
            rootArrayResult = (RedisResult[]?)result;
        }
        catch(InvalidCastException)
        {
            return JsonValueKind.Undefined;
        }

        if(rootArrayResult == null || rootArrayResult.Length == 0 || rootArrayResult[0].IsNull)
        {
            return JsonValueKind.Undefined;
        }

        var resultString = rootArrayResult[0].ToString();

        return resultString switch
        {
            "object" => JsonValueKind.Object,
            "array" => JsonValueKind.Array,
            "string" => JsonValueKind.String,
            "number" => JsonValueKind.Number,
            "integer" => JsonValueKind.Number,
            "boolean" => JsonValueKind.True, // Note: We can't determine true vs false from type alone
            "null" => JsonValueKind.Null,
            _ => JsonValueKind.Undefined
        };
    }

    public async Task<bool> SetFieldAsync(string field, JsonNode? value, bool replaceIfExists = true, bool fireAndForget = true)
    {
        // Unlike SetAsync, a null value throws here instead of deleting anything.
        ArgumentNullException.ThrowIfNull(value, nameof(value));

        var json = value.ToJsonString();
        // For example, "name" becomes "$.name", while "$.a.b" passes through unchanged.
        var path = NormalizePath(field);

        if(fireAndForget)
        {
            object[] args = replaceIfExists ? [_key, path, json] : [_key, path, json, "NX"];
            await _database.ExecuteAsync("JSON.SET", args, CommandFlags.FireAndForget).ConfigureAwait(false);
            RefreshExpire();

            return false;
        }

        RedisResult result;
        if(replaceIfExists)
        {
            result = await _database.ExecuteAsync("JSON.SET", _key, path, json).ConfigureAwait(false);
        }
        else
        {
            result = await _database.ExecuteAsync("JSON.SET", _key, path, json, "NX").ConfigureAwait(false);
        }

        var isSet = !result.IsNull && result.ToString() == "OK";
        if(isSet) RefreshExpire();

        return isSet;
    }

    public async Task<double> IncrementFieldAsync(string field, double step = 1)
    {
        var path = NormalizePath(field);
        // The invariant culture keeps the decimal point as '.', so 0.5 is sent as "0.5" on every
        // locale. The reply is an array such as "[3.5]", which unwraps to 3.5; when nothing
        // matches, the result is 0.
        var result = await _database.ExecuteAsync("JSON.NUMINCRBY", _key, path, step.ToString(System.Globalization.CultureInfo.InvariantCulture))
                                    .ConfigureAwait(false);
        var value = ExtractJsonNodeResult(result);

        return value?.GetValue<double>() ?? 0;
    }

    public async Task<long> AppendStringFieldAsync(string field, string value, bool fireAndForget = true)
    {
        // JSON.STRAPPEND requires the value to be a JSON string literal (with quotes)
        var typedValue = JsonSerializer.Serialize(value, RedisJsonSerializerSettings.SystemTextJson);
        var path = NormalizePath(field);
        // Note: When fireAndForget is true, we cannot return the new string length.
        if(fireAndForget)
        {
            await _database.ExecuteAsync("JSON.STRAPPEND", [_key, path, typedValue], CommandFlags.FireAndForget)
                           .ConfigureAwait(false);
            RefreshExpire();
            return 0;
        }
        else
        {
            var result = await _database.ExecuteAsync("JSON.STRAPPEND", _key, path, typedValue).ConfigureAwait(false);

            // The reply holds one new length per match, and only the first is used.
            var newLength = ExtractLongArrayResult(result);
            // Appending "" to an empty string returns 0, so in that case the expiry is not
            // refreshed.
            if(newLength > 0) RefreshExpire();
            return newLength;
        }
    }

    public async Task<long> GetStringFieldLengthAsync(string field)
    {
        var result = await _database.ExecuteAsync("JSON.STRLEN", _key, NormalizePath(field)).ConfigureAwait(false);

        return ExtractLongArrayResult(result);
    }

    public async IAsyncEnumerable<string> GetObjectKeysAsync(string field = "$",
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The reply is nested: an outer array with one entry per match, each holding an inner
        // array of key names.
        var result = await _database.ExecuteAsync("JSON.OBJKEYS", _key, NormalizePath(field))
                                    .ConfigureAwait(false);
        if(result.IsNull) yield break;

        RedisResult[] rootResults;
        try
        {
            rootResults = (RedisResult[])result!;
        }
        catch(InvalidCastException)
        {
            yield break;
        }

        if(rootResults.Length == 0 || rootResults[0].IsNull)
            yield break;

        RedisResult[] rawKeys;
        try
        {
            rawKeys = (RedisResult[])rootResults[0]!;
        }
        catch(InvalidCastException)
        {
            yield break;
        }

        foreach(var redisKey in rawKeys)
        {
            // Cancellation ends the enumeration quietly instead of throwing
            // OperationCanceledException.
            if(cancellationToken.IsCancellationRequested) yield break;
            if(redisKey.IsNull) continue;

            yield return redisKey.ToString();
        }
    }

    public async IAsyncEnumerable<JsonNode> GetArrayElementsAsync(string field = "$",
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var path = NormalizePath(field);
        // This costs one ARRLEN call plus one JSON.GET per element, so N elements take N+1 round
        // trips. If the array shrinks meanwhile, the missing indexes return no match, come back as
        // null and are skipped.
        var lengthResult = await _database.ExecuteAsync("JSON.ARRLEN", _key, path).ConfigureAwait(false);
        var arrayLength = ExtractLongArrayResult(lengthResult);

        for(long i = 0; i < arrayLength; i++)
        {
            if(cancellationToken.IsCancellationRequested) yield break;

            var elementPath = $"{path}[{i}]";
            var result = await _database.ExecuteAsync("JSON.GET", _key, elementPath).ConfigureAwait(false);
            var value = ExtractJsonNodeResult(result);
            if(value != null) yield return value;
        }
    }

    public async Task<int> GetArrayLengthAsync(string field = "$")
    {
        var result = await _database.ExecuteAsync("JSON.ARRLEN", _key, NormalizePath(field)).ConfigureAwait(false);

        // A missing key or a non-array path gives a null entry, which the helper turns into 0.
        return (int)ExtractLongArrayResult(result);
    }

    public async Task<JsonValue?> GetArrayValueAsync(int index, string field = "$")
    {
        var arrayPath = NormalizePath(field);
        // The index goes straight into the path, for example "$.items[2]". The "as JsonValue" cast
        // turns an object or array element into null.
        var result = await _database.ExecuteAsync("JSON.GET", _key, $"{arrayPath}[{index}]").ConfigureAwait(false);
        return ExtractJsonNodeResult(result) as JsonValue;
    }

    public async Task<bool> AppendArrayValueAsync(JsonNode value, string field = "$", bool fireAndForget = true)
    {
        ArgumentNullException.ThrowIfNull(value, nameof(value));

        var json = value.ToJsonString();
        var path = NormalizePath(field);

        if(fireAndForget)
        {
            // A RedisServerException, such as one raised for a non-array target, is swallowed, and
            // the call reports false.
            try
            {
                await _database.ExecuteAsync("JSON.ARRAPPEND", [_key, path, json], CommandFlags.FireAndForget)
                               .ConfigureAwait(false);
                RefreshExpire();
            }
            catch(RedisServerException)
            {
                // Field may not be an array
            }

            return false;
        }

        try
        {
            var result = await _database.ExecuteAsync("JSON.ARRAPPEND", _key, path, json).ConfigureAwait(false);

            // ARRAPPEND replies with the new array length for each match, so a positive first
            // entry means the value was added.
            var appended = ExtractLongArrayResult(result) > 0;

            if(appended) RefreshExpire();

            return appended;
        }
        catch(RedisServerException)
        {
            // Field may not be an array
            return false;
        }
    }

    public async Task<bool> PrependArrayValueAsync(JsonNode value, string field = "$", bool fireAndForget = true)
    {
        ArgumentNullException.ThrowIfNull(value, nameof(value));

        var json = value.ToJsonString();
        var path = NormalizePath(field);

        if(fireAndForget)
        {
            try
            {
                // Inserting at index 0 places the value before the current first element.
                await _database
                      .ExecuteAsync("JSON.ARRINSERT", [_key, path, 0, json], CommandFlags.FireAndForget)
                      .ConfigureAwait(false);
                RefreshExpire();
            }
            catch(RedisServerException)
            {
                // Field may not be an array
            }

            return false;
        }

        try
        {
            var result = await _database.ExecuteAsync("JSON.ARRINSERT", _key, path, 0, json).ConfigureAwait(false);

            var prepended = ExtractLongArrayResult(result) > 0;

            if(prepended) RefreshExpire();

            return prepended;
        }
        catch(RedisServerException)
        {
            // Field may not be an array
            return false;
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// An empty or null path means the root "$". Anything not already starting with "$" is prefixed
    /// with "$.", so "a.b" becomes "$.a.b".
    /// </summary>
    private static string NormalizePath(string path)
    {
        if(string.IsNullOrEmpty(path))
            return "$";
        if(path.StartsWith("$"))
            return path;
        return "$." + path;
    }

    /// <summary>
    /// Parses the reply text as JSON and returns the first element of the outer array. For example,
    /// "[{\"a\":1}]" gives {"a":1}, while "[]", non-array JSON or text that fails to parse gives
    /// null.
    /// </summary>
    private static JsonNode? ExtractJsonNodeResult(RedisResult result)
    {
        if(result.IsNull)
        {
            return null;
        }

        var jsonString = result.ToString();
        if(string.IsNullOrEmpty(jsonString))
        {
            return null;
        }

        try
        {
            var node = JsonNode.Parse(jsonString);
            if(node is JsonArray array && array.Count > 0)
            {
                return array[0];
            }

            return null;
        }
        catch(JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Reads the first integer from an array reply such as [5] and returns 5. A null reply or a
    /// null first entry gives 0. When the reply is not a native array, the cast throws and the
    /// value is parsed from the reply's JSON text instead.
    /// </summary>
    private static long ExtractLongArrayResult(RedisResult result)
    {
        if(result.IsNull)
        {
            return 0;
        }

        try
        {
            // First try: direct native array cast (RedisResult[])
            var rootResults = (RedisResult[])result!;
            if(rootResults.Length == 0 || rootResults[0].IsNull)
            {
                return 0;
            }

            return (long)rootResults[0];
        }
        catch(InvalidCastException)
        {
            // Fallback: use JsonNode for robust extraction
            var jsonNode = ExtractJsonNodeResult(result);

            return jsonNode?.GetValue<long>() ?? 0;
        }
    }

    /// <summary>
    /// Uses the same key and _ttl as the write before it. The task is discarded, so a failure to
    /// set the expiry is not reported to the caller.
    /// </summary>
    private void RefreshExpire( )
    {
        if(!_ttl.HasValue) return;

        _ = _database.KeyExpireAsync(_key, _ttl, CommandFlags.FireAndForget);
    }

    #endregion
}
