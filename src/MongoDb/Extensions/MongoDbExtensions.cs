/*
 * Reflection and MongoDB helpers. They map properties and constructor parameters to their JSON
 * names, classify types as JSON, document, array or simple values, read a $jsonSchema's properties
 * and choose a database name from settings and environment. They also classify driver exceptions
 * as retryable or as aborted-transaction failures. The naming helpers honour both System.Text.Json
 * and Newtonsoft.Json attributes, so lookups by JSON name match serialization under either
 * library.
 */
using System.Reflection;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.Services;
using MongoDB.Driver;
using Newtonsoft.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Extensions;

public static class MongoDbExtensions
{
    public static readonly string MetadataPropertyName = "_metadata";

    public static string GetJsonPropertyName(this PropertyInfo item)
    {
        // The archive metadata property of IArchiveModel types is always named _metadata, whatever
        // attributes it carries.
        if (item.PropertyType == typeof(IArchiveMetadata) &&
            item.Name == nameof(IArchiveModel.ArchiveMetadata) &&
            item.DeclaringType?.IsAssignableTo(typeof(IArchiveModel)) == true)
        {
            return MetadataPropertyName;
        }
        JsonPropertyNameAttribute? jsonPropertyAttribute = item.GetCustomAttribute<JsonPropertyNameAttribute>();

        var name = jsonPropertyAttribute?.Name ?? item.Name;

        // The Newtonsoft name is used only when there is no System.Text.Json attribute and the
        // Newtonsoft name is non-empty. For example, a property Foo with only
        // [JsonProperty("foo")] yields "foo", and with neither attribute it yields "Foo".
        if(jsonPropertyAttribute == null)
        {
            var newtonSoftJsonPropertyAttribute = item.GetCustomAttribute<JsonPropertyAttribute>();
            if(!string.IsNullOrEmpty(newtonSoftJsonPropertyAttribute?.PropertyName))
            {
                name = newtonSoftJsonPropertyAttribute.PropertyName;
            }
        }
        return name;
    }

    /// <summary>
    /// A constructor parameter's JSON name: its System.Text.Json name if set, else its own name.
    /// </summary>
    public static string GetJsonPropertyName(this ParameterInfo item)
    {
        return item.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name ?? item.Name;
    }

    public static PropertyInfo? GetPropertyByJsonName(this Type t, string propertyName) 
    {
        // Returns the first property from GetPublicNonStaticProperties whose JSON name equals the
        // given name exactly (case-sensitive), or null when none match.
        return t.GetPublicNonStaticProperties().FirstOrDefault(p => p.GetJsonPropertyName() == propertyName);
    }

    public static bool GetIsJsonIgnored(this PropertyInfo item)
    {
        var newtonsoftJsonIgnoreAttribute = item.GetCustomAttribute<Newtonsoft.Json.JsonIgnoreAttribute>();
        var jsonIgnoreAttribute = item.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>();

        // Either library's ignore attribute counts; the System.Text.Json ignore condition is not
        // inspected.
        return newtonsoftJsonIgnoreAttribute != null || jsonIgnoreAttribute != null;
    }

    /// <summary>
    /// True for types enumerated as key/value pairs (dictionaries).
    /// </summary>
    public static bool IsTypeADictionary(this Type type)
    {
        return type.GetDictionaryGenericTypes() != null;
    }

    /// <summary>
    /// The kind of value a type is stored as, the last part of a schema description: JSON trees,
    /// dictionaries and other classes as documents, enumerables as arrays, scalars as simple values.
    /// </summary>
    public static ValueClassType GetPropertyClassType(this Type type)
    {
        // Nullable value types are classified by their underlying type. The first matching test
        // wins, so a dictionary is reported as a document before the enumerable test is reached.
        type = Nullable.GetUnderlyingType(type) ?? type;

        if (typeof(Newtonsoft.Json.Linq.JToken).IsAssignableFrom(type) || typeof(System.Text.Json.Nodes.JsonNode).IsAssignableFrom(type))
            return ValueClassType.Json;
        if (type.IsTypeADictionary())
            return ValueClassType.Document;
        if (type.IsEnumerable())
            return ValueClassType.Array;
        if (type.IsSimpleType() || type == typeof(Guid) || type == typeof(Version) || type == typeof(byte[]) || type == typeof(DateOnly) || type == typeof(TimeOnly) || type == typeof(MongoDB.Bson.ObjectId))
            return ValueClassType.Simple;
        if (type.IsClass || type.IsValueType)
            return ValueClassType.Document;

        return ValueClassType.Undefined;
    }

    /// <summary>
    /// The "properties" document of a $jsonSchema, or null when it has none.
    /// </summary>
    public static MongoDB.Bson.BsonDocument? GetPropertiesFromValidationSchema(this MongoDB.Bson.BsonDocument validationSchema)
    {
        return validationSchema.TryGetValue("properties", out var properties) && properties.IsBsonDocument ? properties.AsBsonDocument : null;
    }

    public static string GetDatabaseName(this IEnvironmentService environmentService, IMongoDbSettings mongoDBSettings)
    {
        // Blank or whitespace overrides are ignored. In development each machine gets its own
        // database named after it; otherwise the environment name is used.
        if (!mongoDBSettings.DatabaseNameOverride.IsNullEmptyOrWhiteSpace())
        {
            return mongoDBSettings.DatabaseNameOverride;
        }
        else if (environmentService.IsDevelopment())
        {
            return Environment.MachineName;
        }
        else
        {
            return environmentService.EnvironmentName;
        }
    }

    private static int[] _retryableErrorCodes = new int[]
    {
            6,
            7,
            89,
            91,
            112,
            189,
            251,
            257,
            262,
            9001,
            10107,
            11600,
            11602,
            13435,
            13436
    };

    public static int? CheckMongoDbIsRetryableException(this Exception? exception)
    {
        if (exception is MongoCommandException commandException)
        {
            // Only MongoCommandException is considered. Its code is returned when it is in the
            // list or when the exception counts as an aborted transaction, and null is returned
            // otherwise.
            if (_retryableErrorCodes.Contains(commandException.Code) || IsTransactionAbortedException(commandException))
            {
                return commandException.Code;
            }
        }
        return default;
    }

    public static bool IsTransactionAbortedException(this Exception? exception)
    {
        if (exception is null)
            return false;

        // Checks run from most to least specific: the driver's transient transaction label, two
        // command codes, an eviction message on command errors, and finally any exception whose
        // message mentions an abort.
        if (exception is MongoException me && me.HasErrorLabel("TransientTransactionError"))
            return true;

        if (exception is MongoCommandException cmdEx)
        {
            if (cmdEx.Code == 112
             || cmdEx.Code == 251)
                return true;
        }

        if (exception is MongoCommandException &&
            exception.Message.IndexOf(
                "oldest pinned transaction ID rolled back for eviction",
                StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return true;
        }

        // This message test applies to every exception type, not just driver exceptions.
        var msg = exception.Message;
        if (!string.IsNullOrEmpty(msg) &&
            msg.IndexOf("has been aborted", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return true;
        }

        return false;
    }
}
