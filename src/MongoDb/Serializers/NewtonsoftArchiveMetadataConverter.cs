/*
 * Converts archive metadata to and from JSON for Newtonsoft. Writing emits the fields in a fixed
 * order. Reading loads the whole object into a JObject, picks each field by name in any order, and
 * builds a MongoDbArchiveMetadata from them.
 */
using System.Text.Json.Nodes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

/// <summary>
/// Newtonsoft counterpart of SystemTextArchiveMetadataConverter: the same field names, with Data
/// (a System.Text.Json object) written as raw JSON.
/// </summary>
public class NewtonsoftArchiveMetadataConverter : JsonConverter<IArchiveMetadata>
{
    public override void WriteJson(JsonWriter writer, IArchiveMetadata? value, JsonSerializer serializer)
    {
        // A null value is written as a JSON null token, which ReadJson turns back into null.
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(nameof(IArchiveMetadata.Version));
        writer.WriteValue(value.Version?.ToString());
        writer.WritePropertyName(nameof(IArchiveMetadata.ServiceName));
        writer.WriteValue(value.ServiceName);
        writer.WritePropertyName(nameof(IArchiveMetadata.TypeName));
        writer.WriteValue(value.TypeName);
        writer.WritePropertyName(nameof(IArchiveMetadata.Created));
        writer.WriteValue(value.Created);
        writer.WritePropertyName(nameof(IArchiveMetadata.Modified));
        writer.WriteValue(value.Modified);
        writer.WritePropertyName(nameof(IArchiveMetadata.Tags));
        // Null tags are written as {}, so the document holds an object here even when no tags were
        // set.
        serializer.Serialize(writer, value.Tags ?? new Dictionary<string, string>());
        writer.WritePropertyName(nameof(IArchiveMetadata.Data));
        // Data is already JSON from System.Text.Json, so its compact text is written as it is, not
        // passed through the Newtonsoft serializer.
        if (value.Data != null)
            writer.WriteRawValue(value.Data.ToJsonString());
        else
            writer.WriteNull();
        writer.WriteEndObject();
    }

    public override IArchiveMetadata? ReadJson(JsonReader reader, Type objectType, IArchiveMetadata? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;

        var jObject = JObject.Load(reader);
        // A missing or unparsable Version gives null instead of an error; "2.1" parses to major 2,
        // minor 1.
        var version = Version.TryParse(jObject[nameof(IArchiveMetadata.Version)]?.ToString(), out var parsed) ? parsed : null;
        // Data is kept only when it is a JSON object, which is printed compactly and parsed again
        // as a System.Text.Json JsonObject. A missing field, a null, an array or a scalar gives
        // null Data.
        var data = jObject[nameof(IArchiveMetadata.Data)] is JObject dataObject ? JsonNode.Parse(dataObject.ToString(Formatting.None)) as JsonObject : null;

        // A missing Created or Modified falls back to default(DateTime), and missing Tags stay
        // null.
        return new MongoDbArchiveMetadata(
            version,
            jObject[nameof(IArchiveMetadata.ServiceName)]?.ToString(),
            jObject[nameof(IArchiveMetadata.TypeName)]?.ToString(),
            data,
            jObject[nameof(IArchiveMetadata.Tags)]?.ToObject<Dictionary<string, string>>(serializer),
            jObject[nameof(IArchiveMetadata.Created)]?.ToObject<DateTime>(serializer) ?? default,
            jObject[nameof(IArchiveMetadata.Modified)]?.ToObject<DateTime>(serializer) ?? default);
    }
}
