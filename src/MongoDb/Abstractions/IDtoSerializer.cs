/*
 * Deserializes a DTO from BSON, giving either a typed result or, through the second out value, a
 * JSON node fallback, and exposes the property mappings.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IDtoSerializer
{
	IReadOnlyCollection<MongoDbPropertyMapping> PropertyMap { get; }	
	bool TryDeserialize(BsonDeserializationContext context, BsonDeserializationArgs args, out object? result, out JsonNode? jsonFallback);
}
