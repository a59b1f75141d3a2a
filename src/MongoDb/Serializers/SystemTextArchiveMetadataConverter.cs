/*
 * Converts archive metadata to and from JSON with System.Text.Json. Read loads the whole object
 * into a JsonNode tree, matches each property by its key, and builds a MongoDbArchiveMetadata.
 * Missing or unparsable values are left at null or their defaults. Write emits the same property
 * names that Read matches, with dates in round-trip format, Tags as an object and Data as nested
 * JSON.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.MongoDb.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

public class SystemTextArchiveMetadataConverter : JsonConverter<IArchiveMetadata>
{
    public override IArchiveMetadata? Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Read needs the reader to be on the start of an object, so any other token, such as a
        // bare string or a null, throws JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

   
        Version version = null;
        string serviceName= null;
        string? typeName = null;
        JsonObject? data = null;
        Dictionary<string, string>? tags = null;
        DateTime? created = null;
        DateTime? modified = null;

        // Parsing consumes the whole object and leaves the reader at its end token, which is where
        // a converter must leave it before returning.
        var element = JsonNode.Parse(ref reader);

        var jsonObject = element?.AsObject();
        if (jsonObject == null)
            throw new JsonException();

        // Keys match case-sensitively, and unknown keys are skipped.
        foreach (var property in jsonObject)
        {
            switch (property.Key)
            {
                case "Version" :
                    // A missing value or text that does not parse, such as "abc", leaves version
                    // null instead of throwing.
                    if (property.Value != null && Version.TryParse(property.Value.ToString(), out var ver))
                        version = ver;
                    break;
                case "ServiceName" :
                    serviceName = property.Value?.ToString();
                    break;
                case "TypeName"  :
                    typeName = property.Value?.ToString();
                    break;
                case "Data":
                    data = property.Value as JsonObject;
                    break;
                case "Tags":
                    // Any Tags key yields a dictionary, which stays empty if the value is not an
                    // object; a JSON null tag value is stored as a null entry.
                    tags = new Dictionary<string, string>();
                    var propertiesElement = property.Value as JsonObject;
                    if (propertiesElement != null)
                        foreach (var tag in propertiesElement)
                        {
                            tags[tag.Key] = tag.Value?.ToString();
                        }

                    break;
                case "Created":
                    if (DateTime.TryParse(property.Value?.ToString(), out var dt))
                        created = dt;
                    break;
                case "Modified":
                    if (DateTime.TryParse(property.Value?.ToString(), out var mod))
                        modified = mod;
                    break;
            }
        }
        
        // Dates that were absent or unparsable become default(DateTime) here.
        return new MongoDbArchiveMetadata(version, serviceName, typeName, data, tags, created ?? default, modified ?? default);
    }

    public override void Write(Utf8JsonWriter writer, IArchiveMetadata value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        
        writer.WriteString(nameof(IArchiveMetadata.Version), value.Version?.ToString());
        writer.WriteString(nameof(IArchiveMetadata.ServiceName), value.ServiceName);
        writer.WriteString(nameof(IArchiveMetadata.TypeName), value.TypeName);
        // The "o" format writes round-trip ISO 8601 text, which DateTime.TryParse in Read can
        // parse.
        writer.WriteString(nameof(IArchiveMetadata.Created), value.Created.ToString("o"));
        writer.WriteString(nameof(IArchiveMetadata.Modified), value.Modified.ToString("o"));

        writer.WritePropertyName(nameof(IArchiveMetadata.Tags));
        writer.WriteStartObject();
        // When Tags is null, an empty object is still written.
        if(value?.Tags != null)
        foreach (var tag in value.Tags)
        {
            writer.WriteString(tag.Key, tag.Value);
        }
        writer.WriteEndObject();
        
        writer.WritePropertyName(nameof(IArchiveMetadata.Data));
        // A null Data is written as JSON null, which Read turns back into null data.
        if (value.Data != null)
            value.Data.WriteTo(writer);
        else
            writer.WriteNullValue();
        
        writer.WriteEndObject();
    }
    
}
