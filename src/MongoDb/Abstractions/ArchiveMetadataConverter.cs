using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// JsonConverter for IArchiveMetadata that specifies that implementations of this interface
/// are to be serialized as concrete objects.
/// </summary>
internal class ArchiveMetadataConverter : JsonConverter<IArchiveMetadata>
{
    /// <summary>
    /// Always materialises MongoDbArchiveMetadata, the single concrete type this converter knows
    /// for the interface.
    /// </summary>
    public override IArchiveMetadata? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using (JsonDocument doc = JsonDocument.ParseValue(ref reader))
        {
            JsonElement rootElement = doc.RootElement;
            return JsonSerializer.Deserialize<MongoDbArchiveMetadata>(rootElement.GetRawText(), options);
        }
    }

    /// <summary>
    /// Writes a specified value as JSON.
    /// </summary>
    /// <param name="writer">The writer to write to.</param>
    /// <param name="value">The value to convert to JSON.</param>
    /// <param name="options">An object that specifies customized serialization and deserialization instructions</param>
    public override void Write(Utf8JsonWriter writer, IArchiveMetadata value, JsonSerializerOptions options)
    {
        // Write concrete class as normal, as long as it
        // doesn't specify a custom converter.
        if (value is MongoDbArchiveMetadata metadata)
        {
            JsonSerializer.Serialize(writer, metadata, options);
            return;
        }
        // Any other implementation is copied into a MongoDbArchiveMetadata so the written shape is
        // always that of the concrete class.
        metadata = new(value.Version, value.ServiceName, value.TypeName, value.Data, value.Tags, value.Created, value.Modified);
        JsonSerializer.Serialize(writer, metadata, options);
    }
}
