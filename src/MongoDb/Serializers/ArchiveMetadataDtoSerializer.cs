/*
 * Serializes IArchiveMetadata values to and from BSON by delegating to a DtoSerializer built for
 * the concrete MongoDbArchiveMetadata type. Deserialization, the property map, member lookup and
 * TryDeserialize pass straight through to that inner serializer. Only Serialize has its own logic:
 * a non-DTO implementation is written as a document by reflection, using the DTO's property map
 * for both field names and per-property serializers.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Serilog;
using MongoDB.Bson.Serialization.Serializers;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Text.Json.Nodes;
using System.Text.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class ArchiveMetadataDtoSerializer : SerializerBase<IArchiveMetadata>, IBsonDocumentSerializer, IDtoSerializer
{
    private readonly DtoSerializer<MongoDbArchiveMetadata> _dtoSerializer;

    public ArchiveMetadataDtoSerializer(Dictionary<Type, IBsonSerializer> typeSerializers, ILogger logger)
    {
        _dtoSerializer = new DtoSerializer<MongoDbArchiveMetadata>(typeSerializers, logger);
    }

    public IReadOnlyCollection<MongoDbPropertyMapping> PropertyMap { 
        get => _dtoSerializer.PropertyMap;
    }

    /// <summary>
    /// Results come from the inner DTO serializer, so anything read back is a
    /// MongoDbArchiveMetadata, whatever type was written.
    /// </summary>
    public override IArchiveMetadata Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        return _dtoSerializer.Deserialize(context, args);
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IArchiveMetadata value)
    {
        // The concrete DTO takes the full inner path. A null never matches this pattern, so it
        // falls through to the check below.
        if (value is MongoDbArchiveMetadata dto)
        {
            _dtoSerializer.Serialize(context, args, dto);
            return;
        }
        
        if (value == null)
        {
            context.Writer.WriteNull();
            return;
        }

        context.Writer.WriteStartDocument();

        // Every mapped property is written in map order, so other implementations produce the same
        // field names as the DTO.
        foreach (var propertyMap in _dtoSerializer.PropertyMap)
        {
            context.Writer.WriteName(propertyMap.JsonPropertyName);

            // The value is looked up by property name on the runtime type. If that type has no
            // such property, GetProperty returns null and this call throws.
            propertyMap.Serializer.Serialize(context, args, value.GetType().GetProperty(propertyMap.Property.Name)!.GetValue(value));
        }

        context.Writer.WriteEndDocument();
    }

    public bool TryDeserialize(BsonDeserializationContext context, BsonDeserializationArgs args, out object? result, out JsonNode? jsonFallback)
    {
        return _dtoSerializer.TryDeserialize(context, args, out result, out jsonFallback);
    }

    public bool TryGetMemberSerializationInfo(string memberName, out BsonSerializationInfo serializationInfo)
    {
        return _dtoSerializer.TryGetMemberSerializationInfo(memberName, out serializationInfo);
    }
}
