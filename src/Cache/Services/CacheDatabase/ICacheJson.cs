using System.Text.Json;
using System.Text.Json.Nodes;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

/// <summary>
/// Represents a cached object that can be read and written as JSON, either as a whole
/// document or by targeting specific fields within it using the JSONPath dialect
/// understood by RedisJSON.<br />
/// A <c>null</c> return means the document or targeted field does not exist.
/// </summary>
public interface ICacheJson : ICacheObject
{
   /// <summary>
   /// Gets the whole JSON document as a <see cref="JsonNode"/>.
   /// </summary>
   /// <returns>
   /// The deserialized document, or <c>null</c> when no document exists.
   /// </returns>
   Task<JsonNode?> GetAsync();

   /// <summary>
   /// Gets the whole JSON document and deserializes it into
   /// <typeparamref name="T"/>.
   /// </summary>
   /// <typeparam name="T">The type to deserialize the document into.</typeparam>
   /// <returns>
   /// The deserialized document, or <c>null</c> when no document exists.
   /// </returns>
   async Task<T?> GetAsync<T>()
   {
      // A missing document yields default, which is null for reference types but zero or the
      // default struct for value types, so callers with a value-type T cannot tell a missing
      // document from a stored default.
      var node = await GetAsync().ConfigureAwait(false);
      // Deserializing from the node avoids a round trip through a string; a JSON null document
      // deserializes to default as well.
      return node is null ? default : JsonSerializer.Deserialize<T>(node);
   }

   /// <summary>
   /// Sets the whole JSON document.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the document was created or modified; <c>false</c> when it
   /// already existed and <paramref name="replaceIfExists"/> was <c>false</c>.
   /// </returns>
   Task<bool> SetAsync(JsonNode? value, bool replaceIfExists = true, bool fireAndForget = true);

   /// <summary>
   /// Serializes <paramref name="value"/> and sets it as the JSON document.
   /// </summary>
   Task<bool> SetAsync<T>(T? value, bool replaceIfExists = true, bool fireAndForget = true)
      => SetAsync(JsonSerializer.SerializeToNode(value), replaceIfExists, fireAndForget);

   /// <summary>
   /// Gets the value at a specific JSONPath within the document.
   /// </summary>
   /// <param name="field">A JSONPath targeting one or more values, such as
   /// <c>"$.name"</c>.</param>
   /// <returns>
   /// The JSON at that path, or <c>null</c> when the path matches nothing.
   /// </returns>
   Task<JsonNode?> GetFieldAsync(string field);

   /// <summary>
   /// Gets the JSON type of the value at a specific JSONPath, or
   /// <see cref="JsonValueKind.Undefined"/> when the path matches nothing.
   /// </summary>
   Task<JsonValueKind> GetFieldTypeAsync(string field);

   /// <summary>
   /// Sets the value at a specific JSONPath within the document.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the field was created or modified; <c>false</c> when it already
   /// existed and <paramref name="replaceIfExists"/> was <c>false</c>.
   /// </returns>
   Task<bool> SetFieldAsync(string field, JsonNode? value, bool replaceIfExists = true, bool fireAndForget = true);

   /// <summary>
   /// Decrements the numeric value at a specific JSONPath by <paramref name="step"/>.
   /// </summary>
   Task<double> DecrementFieldAsync(string field, double step = 1)
      => IncrementFieldAsync(field, -step);

   /// <summary>
   /// Increments the numeric value at a specific JSONPath by <paramref name="step"/>.
   /// </summary>
   Task<double> IncrementFieldAsync(string field, double step = 1);

   /// <summary>
   /// Appends a string to the string value at a specific JSONPath.
   /// </summary>
   /// <returns>
   /// The length of the string at that path after appending, or <c>-1</c> when the path
   /// does not resolve to a string.
   /// </returns>
   Task<long> AppendStringFieldAsync(string field, string value, bool fireAndForget = true);

   /// <summary>
   /// Gets the length of the string value at a specific JSONPath.
   /// </summary>
   /// <returns>
   /// The string length, or <c>-1</c> when the path does not resolve to a string.
   /// </returns>
   Task<long> GetStringFieldLengthAsync(string field);

   /// <summary>
   /// Streams the keys of an object within the document without materializing the whole
   /// object.
   /// </summary>
   /// <param name="field">The JSONPath to an object within the document.</param>
   /// <param name="cancellationToken">Cancels the enumeration.</param>
   IAsyncEnumerable<string> GetObjectKeysAsync(
      string field = "$",
      CancellationToken cancellationToken = default);

   /// <summary>
   /// Streams the elements of an array within the document without materializing the
   /// whole collection.
   /// </summary>
   /// <param name="field">The JSONPath to an array within the document.</param>
   /// <param name="cancellationToken">Cancels the enumeration.</param>
   IAsyncEnumerable<JsonNode?> GetArrayElementsAsync(
      string field = "$",
      CancellationToken cancellationToken = default);

   /// <summary>
   /// Gets the element count of an array at a specific JSONPath.
   /// </summary>
   /// <returns>
   /// The element count, or <c>-1</c> when the path does not resolve to an array.
   /// </returns>
   Task<int> GetArrayLengthAsync(string field = "$");

   /// <summary>
   /// Gets a single element of an array at a specific JSONPath by index.
   /// </summary>
   /// <param name="index">The zero-based element index. Negative values count from the
   /// end, with <c>-1</c> being the last element.</param>
   /// <param name="field">The JSONPath to an array within the document.</param>
   /// <returns>
   /// The element value, or <c>null</c> when the index is out of range or the path does
   /// not resolve to an array.
   /// </returns>
   Task<JsonValue?> GetArrayValueAsync(int index, string field = "$");

   /// <summary>
   /// Appends a value to the end of an array at a specific JSONPath.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the value was appended; <c>false</c> otherwise.
   /// </returns>
   Task<bool> AppendArrayValueAsync(JsonNode? value, string field = "$", bool fireAndForget = true);

   /// <summary>
   /// Inserts a value at the front of an array at a specific JSONPath.
   /// </summary>
   /// <returns>
   /// <c>true</c> when the value was inserted; <c>false</c> otherwise.
   /// </returns>
   Task<bool> PrependArrayValueAsync(JsonNode? value, string field = "$", bool fireAndForget = true);
}
