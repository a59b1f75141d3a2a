/*
 * Converts archive metadata to and from a BSON document with seven named fields, and supplies a
 * MongoDB JSON Schema describing that document for collection validation. Serialize writes every
 * field in a fixed order. Deserialize reads fields back by name and BSON type and skips anything
 * it does not recognise. Per-member serialization info is resolved by reflection over
 * MongoDbArchiveMetadata and cached by member name. The validation schema is built on first
 * request and kept until UpdateValidationSchema replaces it.
 */
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

public class MetadataSerializer : SerializerBase<IArchiveMetadata>, IMongoDbTypeMap, IBsonDocumentSerializer
{
    /// <summary>
    /// The type this map is registered for; deserialized values are always created as
    /// MongoDbArchiveMetadata.
    /// </summary>
    public Type Type => typeof(IArchiveMetadata);

    /// <summary>
    /// Cache of member name to serialization info, filled on demand by
    /// TryGetMemberSerializationInfo; the dictionary instance also serves as its lock object.
    /// </summary>
    private readonly SortedDictionary<string, BsonSerializationInfo>
        _serializationInfo = [];

    // The validation schema for MongoDbMetadata as per MongoDB JSON Schema
    private BsonDocument _validationSchema = null!;

    /// <summary>
    /// Reads a document field by field, so field order in storage does not matter; a field is taken
    /// only when both its name (case-sensitive) and its BSON type match.
    /// </summary>
    public override IArchiveMetadata Deserialize(BsonDeserializationContext context,
        BsonDeserializationArgs args)
    {
        // A BSON null is consumed and yields null; anything else that is not a document yields null
        // without the reader being advanced past the value.
        if (context.Reader.CurrentBsonType == BsonType.Null)
        {
            context.Reader.ReadNull();
            return null!;
        }
        if (context.Reader.CurrentBsonType != BsonType.Document)
            return null!;

        // Fields absent from the stored document keep these defaults, so the result can carry null
        // version, names, data or tags and default (MinValue) timestamps.
        var version = default(Version)!;
        var serviceName = default(string)!;
        var typeName = default(string)!;
        var data = default(JsonObject)!;
        var tags = default(IDictionary<string, string>)!;
        DateTime? created = default;
        DateTime? modified = default;
        // ReadStartDocument must come before the loop, and ReadEndDocument after it, so the reader
        // is left just past this document for the caller.
        context.Reader.ReadStartDocument();
        while (context.Reader.ReadBsonType() != BsonType.EndOfDocument)
        {
            // If a name occurs more than once, the later value overwrites the earlier one.
            var name = context.Reader.ReadName();
            if (context.Reader.CurrentBsonType == BsonType.String && name == nameof(MongoDbArchiveMetadata.Version))
            {
                // Version is stored as a string, so it is only read when the BSON type is String
                // and is then parsed by the registered Version serializer.
                version = BsonSerializer
                    .LookupSerializer<Version>()
                    .Deserialize(context);
            }
            else if (context.Reader.CurrentBsonType == BsonType.String && name == nameof(MongoDbArchiveMetadata.ServiceName))
            {
                serviceName = context.Reader.ReadString();
            }
            else if (context.Reader.CurrentBsonType == BsonType.String && name == nameof(MongoDbArchiveMetadata.TypeName))
            {
                typeName = context.Reader.ReadString();
            }
            else if (context.Reader.CurrentBsonType == BsonType.Document && name == nameof(MongoDbArchiveMetadata.Data))
            {
                data = BsonSerializer
                    .LookupSerializer<JsonObject>()
                    .Deserialize(context);
            }
            else if (context.Reader.CurrentBsonType == BsonType.Document && name == nameof(MongoDbArchiveMetadata
                         .Tags))
            {
                tags = BsonSerializer
                    .LookupSerializer<IDictionary<string, string>>()
                    .Deserialize(context);
            }
            else if (context.Reader.CurrentBsonType == BsonType.DateTime)
            {
                // A DateTime field under any other name is consumed and discarded so the loop
                // stays in step with the reader.
                if (name == nameof(MongoDbArchiveMetadata.Created))
                    created = BsonSerializer
                        .LookupSerializer<DateTime>()
                        .Deserialize(context);
                else if (name == nameof(MongoDbArchiveMetadata.Modified))
                    modified = BsonSerializer
                        .LookupSerializer<DateTime>()
                        .Deserialize(context);
                else
                    context.Reader.SkipValue();
            }
            else
            {
                // Fields with an unknown name, or a known name with an unexpected BSON type (for
                // example Version stored as an int), are skipped and leave that value at its
                // default.
                context.Reader.SkipValue();
            }
        }

        context.Reader.ReadEndDocument();
        return new MongoDbArchiveMetadata(version, serviceName, typeName, data, tags, created ?? default, modified ?? default);
    }

    // Retrieves the validation schema for the given property type. The method builds and caches the validation schema for MongoDbMetadata using JSON Schema syntax.
    // Arguments: - propertyType: The type of the property being serialized/deserialized. Returns:
    //  - A BsonDocument representing the validation schema for MongoDbMetadata
    public BsonDocument GetValidationSchema(Type propertyType)
    {
        // Built lazily on the first call and reused afterwards; a schema set through
        // UpdateValidationSchema is returned instead.
        if (_validationSchema is null)
            _validationSchema = BuildValidationSchema();
        return _validationSchema;
    }

    // <summary>
    // Serializes a MongoDbMetadata instance to BSON format using the provided serialization context
    // </summary>
    // <param name="context">The serialization context</param>
    // <param name="args">The serialization arguments</param>
    // <param name="value">The MongoDbMetadata instance to serialize</param>
    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IArchiveMetadata value)
    {
        var writer = context.Writer;
        // A null value becomes a BSON null, which Deserialize reads back as null.
        if (value is null)
        {
            writer.WriteNull();
            return;
        }
        // Fields are written in a fixed order: Version, ServiceName, TypeName, Data, Tags,
        // Created, Modified. The serializer variable is reassigned for each type.
        var serializer = BsonSerializer.LookupSerializer(typeof(Version));
        writer.WriteStartDocument();
        writer.WriteName(nameof(IArchiveMetadata.Version));
        serializer.Serialize(context, value.Version);
        writer.WriteName(nameof(IArchiveMetadata.ServiceName));
        writer.WriteString(value.ServiceName);
        writer.WriteName(nameof(IArchiveMetadata.TypeName));
        writer.WriteString(value.TypeName);
        serializer = BsonSerializer.LookupSerializer(typeof(JsonObject));
        writer.WriteName(nameof(IArchiveMetadata.Data));
        serializer.Serialize(context, value.Data);
        serializer = BsonSerializer.LookupSerializer<IDictionary<string, string>>();
        writer.WriteName(nameof(IArchiveMetadata.Tags));
        serializer.Serialize(context, value.Tags);
        writer.WriteName(nameof(IArchiveMetadata.Created));
        // The DateTime serializer looked up here is used for both Created and Modified.
        serializer = BsonSerializer.LookupSerializer<DateTime>();
        serializer.Serialize(context, value.Created);
        writer.WriteName(nameof(IArchiveMetadata.Modified));
        serializer.Serialize(context, value.Modified);
        writer.WriteEndDocument();
    }

    /// <summary>
    /// Resolves a member by its exact property name on MongoDbArchiveMetadata and returns that
    /// property type's registered serializer. Results are cached, so each name is resolved by
    /// reflection once.
    /// </summary>
    public bool TryGetMemberSerializationInfo(string memberName, out BsonSerializationInfo? serializationInfo)
    {
        // as this method can be called by multiple threads, we must use a lock to ensure that the dictionary is only updated by one thread at a time
        if (_serializationInfo.TryGetValue(memberName, out serializationInfo))
            return true;
        lock (_serializationInfo)
        {
            // we need to check again because it may have been added by another thread while we were waiting for the lock
            if (_serializationInfo.TryGetValue(memberName, out serializationInfo))
                return true;
            // GetProperty matches public properties case-sensitively, so "version" will not match
            // "Version".
            var property = typeof(MongoDbArchiveMetadata).GetProperty(memberName);
            // Unknown names return false and are not cached, so they are looked up again on every
            // call.
            if (property is null)
                return false;
            serializationInfo = new BsonSerializationInfo(
                memberName,
                BsonSerializer.LookupSerializer(property.PropertyType),
                property.PropertyType
            );
            _serializationInfo.TryAdd(memberName, serializationInfo);

            return true;
        }
    }

    public void UpdateValidationSchema(BsonDocument validationSchema, Type propertyType)
    {
        // Replaces the cached schema, including one built earlier; a null argument throws and
        // leaves the existing schema unchanged.
        _validationSchema = validationSchema ?? throw new ArgumentNullException(nameof(validationSchema));
    }

    // Method to build validation schema
    private BsonDocument BuildValidationSchema()
    {
        // A stored document must contain these three fields; Data, Tags, Created and Modified may
        // be absent.
        var requiredProperties = new BsonArray
        {
            nameof(IArchiveMetadata.Version),
            nameof(IArchiveMetadata.ServiceName),
            nameof(IArchiveMetadata.TypeName)
        };
        // BsonType.Null gives "Null", lowered to "null", so the top-level value may be an object
        // or null.
        var bsonTypes = new BsonArray
        {
            "object",
            BsonNull.Value.BsonType.ToString().ToLower()
        };

        var properties = new BsonDocument();

        var version = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "string"
                }
            },
            {
                "description",
                $"Version|{typeof(string).Name}|{ValueClassType.Simple.ToString()}"
            },
            {
                "pattern", BsonString.Create(@"^(\d+\.\d+)(\.\d+){0,2}$")
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.Version), version);

        var serviceName = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "string"
                }
            },
            {
                "description",
                $"{typeof(string).Name}|{typeof(string).Name}|{ValueClassType.Simple.ToString()}"
            },
            {
                "enum",
                new BsonArray
                {
                    BsonString.Create("INVALID")
                }
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.ServiceName), serviceName);

        var typeName = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "string"
                }
            },
            {
                "description",
                $"{typeof(string).Name}|{typeof(string).Name}|{ValueClassType.Simple.ToString()}"
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.TypeName), typeName);

        // Data, like Tags below, accepts either an embedded document or null.
        var json = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "object",
                    BsonNull.Value.BsonType.ToString().ToLower()
                }
            },
            {
                "description",
                $"JObject|Undefined|{ValueClassType.Json.ToString()}"
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.Data), json);

        var tags = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "object",
                    BsonNull.Value.BsonType.ToString().ToLower()
                }
            },
            {
                "description",
                $"JObject|Undefined|{ValueClassType.Json.ToString()}"
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.Tags), tags);

        // Created and Modified must be stored as the BSON date type, which matches what the
        // DateTime serializer writes.
        var created = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "date"
                }
            },
            {
                "description",
                $"{typeof(DateTime).Name}|{typeof(DateTime).Name}|{ValueClassType.Simple.ToString()}"
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.Created), created);

        var modified = new BsonDocument
        {
            {
                "bsonType", new BsonArray
                {
                    "date"
                }
            },
            {
                "description",
                $"{typeof(DateTime).Name}|{typeof(DateTime).Name}|{ValueClassType.Simple.ToString()}"
            }
        };
        properties.Add(nameof(MongoDbArchiveMetadata.Modified), modified);

        var schema = new BsonDocument
        {
            { "additionalProperties", true }, // additional properties is allowed
            { "required", requiredProperties },
            { "bsonType", bsonTypes },
            { "properties", properties },
            {
                "description",
                $"MongoDbMetadata|Document|{ValueClassType.Document.ToString()}"
            }
        };
        return schema;
    }
}
