using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using StackExchange.Redis;
using System.Runtime.CompilerServices;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

/// <summary>
/// Redis set backed by <c>SADD</c>, <c>SREM</c>, <c>SMEMBERS</c>, and
/// <c>SISMEMBER</c> commands.
/// </summary>
public class RedisSet : RedisCollection, ICacheSet
{
    // Used by GetAsyncEnumerator to scan the set in pages of this many
    // members per round-trip. Iteration drives SSCAN through
    // IDatabaseAsync.SetScanAsync instead of loading the whole set.
    private const int _scanPageSize = 1000;

    private readonly IDatabase _database;
    private readonly string _key;
    private readonly TimeSpan? _ttl;

    /// <summary>
    /// A null timeout means additions never touch the key's expiry. A non-null timeout is
    /// re-applied in full after every add.
    /// </summary>
    internal RedisSet(IDatabase database, string key, TimeSpan? timeout)
    {
        _database = database;
        _key = key;
        _ttl = timeout;
    }

    /// <summary>The Redis key of this set.</summary>
    public string Key => _key;

    /// <summary>Always returns <see cref="CacheKeyTypes.Set"/>.</summary>
    public CacheKeyTypes KeyType => CacheKeyTypes.Set;

    /// <summary>
    /// Adds <paramref name="value"/> to the set. Returns <c>true</c> if the member
    /// was newly added; <c>false</c> if it was already present.
    /// </summary>
    /// <remarks>The set's key expiration is refreshed if a TTL was configured.</remarks>
    public async Task<bool> AddAsync(string value)
    {
        try
        {
            return await _database.SetAddAsync(_key, value).ConfigureAwait(false);
        }
        finally
        {
            // The expiry refresh runs in finally, so it is sent even when SADD throws. A failed
            // add can therefore still push the key's expiry out.
            RefreshExpire();
        }
    }

    /// <summary>
    /// Adds every value in <paramref name="values"/> in a single round-trip.
    /// Returns the number of members newly added (already-present members do not count).
    /// </summary>
    /// <remarks>The set's key expiration is refreshed if a TTL was configured.</remarks>
    public async Task<int> AddAsync(IEnumerable<string> values)
    {
        // The values are materialised once so the sequence is enumerated a single time and sent as
        // one SADD with many members. An empty input still reaches SADD and RefreshExpire.
        var array = values.Select(v => (RedisValue)v).ToArray();
        try
        {
            // SADD replies with a 64-bit count. The cast narrows it to int, which holds for any
            // batch below int.MaxValue members.
            return (int)await _database.SetAddAsync(_key, array).ConfigureAwait(false);
        }
        finally
        {
            RefreshExpire();
        }
    }

    /// <summary>
    /// Removes <paramref name="value"/> from the set. Returns <c>true</c> if the member
    /// was present and removed; <c>false</c> if it was absent.
    /// </summary>
    public Task<bool> RemoveAsync(string value)
        => _database.SetRemoveAsync(_key, value);

    /// <summary>
    /// Removes every value in <paramref name="values"/> in a single round-trip. Returns
    /// the number of members actually removed (absent members do not count).
    /// </summary>
    public async Task<int> RemoveAsync(IEnumerable<string> values)
    {
        var array = values.Select(v => (RedisValue)v).ToArray();
        // An empty input still issues SREM with no members.
        return (int)await _database.SetRemoveAsync(_key, array).ConfigureAwait(false);
    }

    /// <summary>Returns <c>true</c> if <paramref name="value"/> is a member of the set.</summary>
    public Task<bool> ContainsAsync(string value)
        => _database.SetContainsAsync(_key, value);

    /// <summary>
    /// Returns those values from <paramref name="values"/> that are members of the
    /// set, computed server-side with a Lua script — one round-trip regardless of
    /// the number of values checked. Duplicates in the input that are members are
    /// returned once per occurrence.
    /// </summary>
    public async Task<List<string>> ContainsAsync(IEnumerable<string> values)
    {
        var array = values.ToArray();
        // This avoids sending a script with no ARGV, whose result would be an empty table anyway,
        // and saves a round-trip.
        if (array.Length == 0) return new List<string>();
        var result = await _database.ScriptEvaluateAsync(
            _membershipScript,
            keys: [_key],
            values: array.Select(v => (RedisValue)v).ToArray()).ConfigureAwait(false);
        // Each element of the script's result array is one member string that passed SISMEMBER, in
        // input order, so duplicates in the input that are members come back once per occurrence.
        return ((RedisResult[])result!).Select(r => r.ToString()).ToList();
    }

    /// <summary>
    /// Returns <c>true</c> only if every value in <paramref name="values"/>
    /// is a member of the set. Runs a Lua script that short-circuits at the
    /// first miss — cheaper than <see cref="ContainsAsync(IEnumerable{string})"/>
    /// when callers just need the boolean.
    /// </summary>
    public async Task<bool> ContainsAllAsync(IEnumerable<string> values)
    {
        var array = values.ToArray();
        // The empty input is vacuously all-contained, so this returns true without a round-trip.
        // It matches the script, whose loop would not run and would return 1.
        if (array.Length == 0) return true;
        // A Lua number returned from a script arrives as a Redis integer reply, so the cast to
        // long reads the 1 or 0.
        var result = (long)(await _database.ScriptEvaluateAsync(
            _containsAllScript,
            keys: [_key],
            values: array.Select(v => (RedisValue)v).ToArray()).ConfigureAwait(false))!;
        return result == 1;
    }

    /// <summary>
    /// Returns <c>true</c> if at least one value in <paramref name="values"/>
    /// is a member of the set. Lua script short-circuits at the first hit,
    /// so a single match avoids scanning the rest.
    /// </summary>
    public async Task<bool> ContainsAnyAsync(IEnumerable<string> values)
    {
        var array = values.ToArray();
        // The empty input has no member that could match, so this returns false without a
        // round-trip, as the script's fall-through return 0 would.
        if (array.Length == 0) return false;
        var result = (long)(await _database.ScriptEvaluateAsync(
            _containsAnyScript,
            keys: [_key],
            values: array.Select(v => (RedisValue)v).ToArray()).ConfigureAwait(false))!;
        return result == 1;
    }

    /// <summary>
    /// Returns every member of the set. Backed by Redis <c>SMEMBERS</c> — a single
    /// round-trip that materialises the entire set, so avoid for very large sets
    /// when iteration is all you need.
    /// </summary>
    public async Task<List<string>> GetAllAsync()
    {
        var members = await _database.SetMembersAsync(_key).ConfigureAwait(false);
        return members.Select(v => v.ToString()).ToList();
    }

    /// <summary>
    /// Returns a random member chosen by Redis <c>SRANDMEMBER</c>, or <c>null</c> if
    /// the set is empty.
    /// </summary>
    public async Task<string?> GetAnyAsync()
    {
        var member = await _database.SetRandomMemberAsync(_key).ConfigureAwait(false);
        // SRANDMEMBER on a missing or empty key gives a null RedisValue. An empty-string member
        // also satisfies IsNullOrEmpty, so it reads as null too.
        return member.IsNullOrEmpty ? null : member.ToString();
    }

    /// <summary>Returns <c>true</c> if the set key exists in Redis.</summary>
    public Task<bool> ExistsAsync()
        => _database.KeyExistsAsync(_key);

    /// <summary>
    /// Returns the date/time the set key will expire, or <c>null</c> if it has no expiration.
    /// </summary>
    public Task<DateTime?> GetExpireTimeAsync()
        => _database.KeyExpireTimeAsync(_key);

    /// <summary>
    /// Sets the Redis key expiration of the set. Pass <c>null</c> to remove the expiration.
    /// </summary>
    public Task SetExpireTimeAsync(TimeSpan? ttl)
        => _database.KeyExpireAsync(_key, ttl);

    /// <summary>
    /// Deletes the set. With <paramref name="fireAndForget"/> true (default) uses
    /// <c>CommandFlags.FireAndForget</c> and returns immediately.
    /// </summary>
    public Task DeleteAsync(bool fireAndForget = true)
        => _database.KeyDeleteAsync(_key, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None);

    /// <summary>
    /// Streams members of the set as an <see cref="IAsyncEnumerator{String}"/>. Uses Redis
    /// <c>SSCAN</c> in paginated batches of <b>1000</b> members per round-trip, so the
    /// set is iterated without loading it in full.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    /// <item>
    /// Each step invokes <see cref="CancellationToken.ThrowIfCancellationRequested"/>
    /// before yielding so callers can stop cleanly mid-scan.
    /// </item>
    /// <item>
    /// The underlying enumerator is disposed via try/finally when the consuming loop
    /// exits — whether by completion, <c>break</c>, or <c>OperationCanceledException</c>.
    /// </item>
    /// </list>
    /// </remarks>
    public async IAsyncEnumerator<string> GetAsyncEnumerator(CancellationToken cancellationToken = default)
    {
        // The pattern "*" matches every member. The page size is a COUNT hint to SSCAN, so Redis
        // may return more or fewer members per round-trip.
        var enumerator = _database.SetScanAsync(_key, pattern: "*", pageSize: _scanPageSize)
            .WithCancellation(cancellationToken)
            .GetAsyncEnumerator();
        try
        {
            // SSCAN can return a member more than once when the set is rehashed during the scan,
            // and members added or removed mid-scan may or may not appear.
            while (await enumerator.MoveNextAsync())
            {
                // The token is also passed to WithCancellation. This check additionally stops a
                // page already fetched from being yielded one member at a time after cancellation.
                cancellationToken.ThrowIfCancellationRequested();
                yield return enumerator.Current.ToString();
            }
        }
        finally
        {
            // Disposing here runs on normal completion, on break, and on the consumer's own
            // disposal. A scan abandoned part way through releases its cursor enumerator.
            await enumerator.DisposeAsync();
        }
    }

    private void RefreshExpire()
    {
        // With no configured TTL, additions leave whatever expiry the key already has untouched.
        if (_ttl is null)
            return;

        // Fire-and-forget means the caller never waits on EXPIRE and never sees its failures. The
        // discard only silences the unawaited task warning. If the key does not exist, for example
        // after a failed first add, EXPIRE has nothing to act on.
        _ = _database.KeyExpireAsync(_key, _ttl, CommandFlags.FireAndForget);
    }

    /// <summary>
    /// Lua script that returns the subset of arguments that are members of
    /// the set, in one round-trip. Used by <see cref="ContainsAsync(IEnumerable{string})"/>.
    /// </summary>
    private static readonly string _membershipScript = @"
            local key = KEYS[1]
            local results = {}
            for i = 1, #ARGV do
                if redis.call('SISMEMBER', key, ARGV[i]) == 1 then
                    table.insert(results, ARGV[i])
                end
            end
            return results";

    /// <summary>
    /// Lua script that returns 1 if any of the arguments is in the set, else
    /// 0. Used by <see cref="ContainsAnyAsync(IEnumerable{string})"/> with
    /// short-circuit — stops at the first hit instead of checking all values.
    /// </summary>
    private static readonly string _containsAnyScript = @"
            local key = KEYS[1]
            for i = 1, #ARGV do
                if redis.call('SISMEMBER', key, ARGV[i]) == 1 then
                    return 1
                end
            end
            return 0";

    /// <summary>
    /// Lua script that returns 1 if every argument is in the set, else 0.
    /// Used by <see cref="ContainsAllAsync(IEnumerable{string})"/> with
    /// short-circuit — stops at the first miss.
    /// </summary>
    private static readonly string _containsAllScript = @"
            local key = KEYS[1]
            for i = 1, #ARGV do
                if redis.call('SISMEMBER', key, ARGV[i]) == 0 then
                    return 0
                end
            end
            return 1";
}
