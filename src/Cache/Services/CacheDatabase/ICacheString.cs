using System.Text.Json.Nodes;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

/// <summary>
/// Represents a cached object whose value is a plain string, integer, number,
/// or <see cref="Guid"/> rather than a JSON document.
/// </summary>
public interface ICacheString : ICacheObject
{
   /// <summary>
   /// Gets the value as a <see cref="string"/>.
   /// </summary>
   /// <returns>
   /// The string value, or <c>null</c> when no value exists.
   /// </returns>
   Task<string?> GetValueAsync();

   /// <summary>
   /// Sets the value of the cache and returns the value held before.
   /// </summary>
   /// <returns>
   /// The previous value, or <c>null</c> when no value existed.
   /// </returns>
   Task<string?> SetGetValueAsync(string value, bool replaceIfExists = true);

   /// <summary>
   /// Sets the value of the cache.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the value was created or modified; <c>false</c> when it
   /// already existed and <paramref name="replaceIfExists"/> was <c>false</c>.
   /// </returns>
   Task<bool> SetValueAsync(string value, bool replaceIfExists = true, bool fireAndForget = true);

   /// <summary>
   /// Sets the value of the cache.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the value was created or modified; <c>false</c> when it
   /// already existed and <paramref name="replaceIfExists"/> was <c>false</c>.
   /// </returns>
   Task<bool> SetValueAsync(long value, bool replaceIfExists = true, bool fireAndForget = true)
      => SetValueAsync(value.ToString(), replaceIfExists, fireAndForget);

   /// <summary>
   /// Appends a string to the value already held under the cache key, when the
   /// value against the object exists or creates a new key with the value
   /// specified should there be no value currently associated with this key.
   /// </summary>
   /// <returns>
   /// The length of the string at that path after appending.
   /// </returns>
   Task<long> AppendValueAsync(string value, bool fireAndForget = true);

   /// <summary>
   /// Increments the numeric value held against the cache key by
   /// <paramref name="step"/>, `key` is created with 0 before incrementing.
   /// </summary>
   /// <returns>
   /// The value of the key after incrementing.
   /// </returns>
   Task<long> IncrementValueAsync(long step = 1L);

   /// <summary>
   /// Decrements the numeric value held against the cache key by
   /// <paramref name="step"/>, `key` is created with 0 before decrementing.
   /// </summary>
   /// <returns>
   /// The value of the key after decrementing.
   /// </returns>
   Task<long> DecrementValueAsync(long step = 1L);

   /// <summary>
   /// Gets the value as a number when possible.
   /// </summary>
   Task<long> GetLongAsync();

   /// <summary>
   /// Gets the length of the string held against the key.
   /// </summary>
   Task<long> GetLengthAsync();

   /// <summary>
   /// Gets the substring from the start to the end, both inclusive.
   /// </summary>
   Task<string> GetSubstringAsync(long start, long end);

   /// <summary>
   /// Overwrites part of the string starting at the offset specified.
   /// </summary>
   /// <returns>
   /// The length of the string after setting.
   /// </returns>
   Task<long> SetSubstringAsync(long offset, string value, bool fireAndForget = true);

   /// <summary>
   /// Generates a new <see cref="Guid"/> and stores it as the value.
   /// </summary>
   /// <param name="replaceIfExists">
   /// When <c>false</c>, an existing value is preserved and its <see cref="Guid"/>
   /// is returned instead of generating a new one.
   /// </param>
   Task<Guid> GenerateGuidAsync(bool replaceIfExists = false);

   /// <summary>
   /// Gets the value parsed as a <see cref="Guid"/>.
   /// </summary>
   /// <returns>
   /// The parsed <see cref="Guid"/> when the value exists and is a valid
   /// <see cref="Guid"/>; otherwise <c>null</c>.
   /// </returns>
   Task<Guid?> GetGuidAsync();

   /// <summary>
   /// Sets the value atomically.
   /// </summary>
   /// <returns>
   /// The value currently stored before the operation; <c>null</c> when no
   /// value existed and the operation was skipped because
   /// <paramref name="replaceIfExists"/> was <c>false</c>.
   /// </returns>
   Task<string?> AtomicSetAsync(string value, bool replaceIfExists = true);

   /// <summary>
   /// Streams an ever-increasing <see cref="long"/> counter value.
   /// </summary>
   /// <param name="cancellationToken">Cancels the enumeration.</param>
   IAsyncEnumerable<long> GetCounter(CancellationToken cancellationToken = default);

   /// <summary>
   /// Reads this key as a RedisJSON value and returns it as a <see cref="JsonValue"/>.
   /// </summary>
   /// <returns>
   /// The deserialized JSON, or <c>null</c> when the key does not exist.
   /// </returns>
   Task<JsonValue?> GetJsonAsync();

   /// <summary>
   /// Writes <paramref name="jsonValue"/> to this key as a RedisJSON value,
   /// at the root path.
   /// </summary>
   /// <returns>
   /// The actual value as a <see cref="JsonValue"/>, this may be different from what was written.
   /// </returns>
   Task<JsonValue?> SetJsonAsync(JsonValue jsonValue, bool replaceIfExists = true, bool fireAndForget = true);

   /// <summary>
   /// Reads this key as a RedisJSON value and deserializes it into
   /// <typeparamref name="T"/>.
   /// </summary>
   /// <typeparam name="T">The type to deserialize the value into.</typeparam>
   /// <returns>
   /// The deserialized value, or <c>null</c> when the key does not exist.
   /// </returns>
   Task<T?> GetJsonAsync<T>();

   /// <summary>
   /// Serializes <paramref name="value"/> as a RedisJSON value and writes it to
   /// this key, at the root path.
   /// </summary>
   Task SetJsonAsync(object? value, bool replaceIfExists = true, bool fireAndForget = true);
}
