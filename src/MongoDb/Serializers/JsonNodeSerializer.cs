/*
 * Both directions go through a BsonValue. Reading takes any BSON value with the generic serializer
 * and converts it with ToJsonNode; writing converts with ToBsonValue first. Each converter
 * recurses through documents and arrays and maps scalars one by one, with a string form as the
 * last resort for anything it does not map.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

/// <summary>
/// Stores System.Text.Json nodes as BSON: objects as documents, arrays as arrays and values as the
/// matching BSON scalar. Guids are written as strings, like the Guid serializers; dates as BSON
/// dates.
/// </summary>
internal class JsonNodeSerializer<T> : SerializerBase<T> where T : JsonNode
{
    public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        var value = BsonValueSerializer.Instance.Deserialize(context);
        // The cast throws InvalidCastException when the stored shape differs from T, for example a
        // document read as JsonArray; BSON null yields null.
        return (T)ToJsonNode(value);
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
    {
        BsonValueSerializer.Instance.Serialize(context, ToBsonValue(value));
    }

    internal static JsonNode? ToJsonNode(BsonValue value)
    {
        switch (value.BsonType)
        {
            case BsonType.Null:
            case BsonType.Undefined:
                return null;
            case BsonType.Document:
                var jsonObject = new JsonObject();
                foreach (var element in value.AsBsonDocument)
                    jsonObject[element.Name] = ToJsonNode(element.Value);
                return jsonObject;
            case BsonType.Array:
                var jsonArray = new JsonArray();
                foreach (var item in value.AsBsonArray)
                    jsonArray.Add(ToJsonNode(item));
                return jsonArray;
            case BsonType.String:
                return JsonValue.Create(value.AsString);
            case BsonType.Boolean:
                return JsonValue.Create(value.AsBoolean);
            case BsonType.Int32:
                return JsonValue.Create(value.AsInt32);
            case BsonType.Int64:
                return JsonValue.Create(value.AsInt64);
            case BsonType.Double:
                return JsonValue.Create(value.AsDouble);
            case BsonType.Decimal128:
                return JsonValue.Create((decimal)value.AsDecimal128);
            case BsonType.DateTime:
                // Dates come back as UTC DateTime values.
                return JsonValue.Create(value.ToUniversalTime());
            case BsonType.Binary when value.IsGuid:
                // Only binary values holding a Guid become its string, matching how Guids are
                // written.
                return JsonValue.Create(value.AsGuid.ToString());
            default:
                // Other types, such as ObjectId or timestamps, become their ToString text and do
                // not round-trip to their BSON type.
                return JsonValue.Create(value.ToString());
        }
    }

    internal static BsonValue ToBsonValue(JsonNode? node)
    {
        switch (node)
        {
            case null:
                // A null node, including a null property or array item, is stored as BSON null.
                return BsonNull.Value;
            case JsonObject jsonObject:
                var document = new BsonDocument();
                foreach (var property in jsonObject)
                    document.Add(property.Key, ToBsonValue(property.Value));
                return document;
            case JsonArray jsonArray:
                return new BsonArray(jsonArray.Select(ToBsonValue));
        }

        var value = node.AsValue();
        // Values parsed from JSON text are backed by a JsonElement. Numbers take the narrowest
        // fit, so 5 becomes Int32, 3000000000 becomes Int64 and 1.5 becomes a double.
        if (value.TryGetValue<JsonElement>(out var element))
        {
            return element.ValueKind switch
            {
                JsonValueKind.String => element.GetString(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Number when element.TryGetInt32(out var i) => i,
                JsonValueKind.Number when element.TryGetInt64(out var l) => l,
                JsonValueKind.Number => element.GetDouble(),
                _ => BsonNull.Value
            };
        }

        if (value.TryGetValue<string>(out var s)) return s;
        if (value.TryGetValue<bool>(out var b)) return b;
        if (value.TryGetValue<int>(out var int32)) return int32;
        if (value.TryGetValue<long>(out var int64)) return int64;
        // decimal is tried before double, so a value created from a decimal is stored as
        // Decimal128 without loss.
        if (value.TryGetValue<decimal>(out var dec)) return new BsonDecimal128(dec);
        if (value.TryGetValue<double>(out var dbl)) return dbl;
        if (value.TryGetValue<DateTime>(out var dateTime)) return new BsonDateTime(dateTime);
        if (value.TryGetValue<DateTimeOffset>(out var dateTimeOffset)) return new BsonDateTime(dateTimeOffset.UtcDateTime);
        if (value.TryGetValue<Guid>(out var guid)) return guid.ToString();
        // Any other value is written as its JSON text in a BSON string.
        return BsonValue.Create(JsonSerializer.Serialize(value));
    }
}
