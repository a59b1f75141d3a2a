using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json.Nodes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using Newtonsoft.Json.Linq;
using Serilog;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Models;
using Weltetor.Wildcat.Shared.MongoDb.Serializers;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Registers a service's archive models and views: their BSON serializers (process-wide, once per
/// type), their collections with a $jsonSchema validator, and the registrations that connections hand
/// out, keyed by the type's GUID.
/// </summary>
public class MongoDbModelRegister : IMongoDbModelRegister
{
    private static readonly ConcurrentDictionary<Type, IMongoDbTypeMap> TypeMaps = new();
    private static readonly object SerializerLock = new();
    private static readonly HashSet<Type> Building = new();
    private static readonly MethodInfo GetTypeMapMethod = typeof(MongoDbModelRegister).GetMethod(nameof(GetTypeMap), BindingFlags.NonPublic | BindingFlags.Static)!;
    private static bool _serializersRegistered;

    private readonly Func<IMongoClient> _mongoClient;
    private readonly IEnvironmentService _environmentService;
    private readonly IMongoDbSettings _mongoDbSettings;
    private readonly IMongoDbModels _mongoDbModels;
    private readonly ILogger _logger;

    internal MongoDbModelRegister(Func<IMongoClient> mongoClient, IEnvironmentService environmentService, IMongoDbSettings mongoDbSettings, IMongoDbModels mongoDbModels, ILogger logger)
    {
        _mongoClient = mongoClient;
        _environmentService = environmentService;
        _mongoDbSettings = mongoDbSettings;
        _mongoDbModels = mongoDbModels;
        _logger = logger;
        RegisterSerializers(environmentService.ApplicationName);
    }

    public ConcurrentDictionary<Guid, MongoDbTypeRegistration> Collections { get; } = new();

    public ConcurrentDictionary<Guid, MongoDbTypeRegistration> Views { get; } = new();

    /// <summary>
    /// Lets the service's model set register its models, unless it asks to be skipped.
    /// </summary>
    internal async Task CallModelRegistrarAsync(CancellationToken cancellationToken)
    {
        if (_mongoDbModels.Skip)
        {
            return;
        }

        await _mongoDbModels.RegisterModels(this, cancellationToken);
    }

    /// <summary>
    /// Registers the serializer of T and, unless skipCollectionValidation, makes its collection match
    /// it: a missing collection is created with T's $jsonSchema as validator, a stored schema that
    /// differs is replaced (and the next full sync of T is flagged Rebuilding). A read-only model is
    /// never written: its map follows the stored schema and it is read through the versioned view
    /// over the collection.
    /// </summary>
    public async Task<bool> RegisterLibraryModelAsync<T>(bool readOnly, bool skipCollectionValidation, CancellationToken cancellationToken)
        where T : IArchiveModel
    {
        var typeMap = GetTypeMap<T>();
        var collectionName = typeof(T).GetDatabaseCollectionName(DatabaseType.MongoDB);
        var syncFlags = MongoDbSyncFlags.None;

        if (!skipCollectionValidation)
        {
            var migrationManager = new MongoDbMigrationManager(GetDatabase());
            var schema = typeMap.GetValidationSchema(typeof(T));
            var storedSchema = await migrationManager.GetValidationSchemaAsync(collectionName, cancellationToken);

            if (readOnly)
            {
                if (storedSchema != null)
                {
                    typeMap.UpdateValidationSchema(storedSchema, typeof(T));
                }

                collectionName = await migrationManager.AutoCreateViewIfNotExistsAsync<T>(collectionName, cancellationToken);
            }
            else if (await migrationManager.GetCollectionTypeAsync(collectionName, cancellationToken) == MongoDbMigrationManager.CollectionType.None)
            {
                await GetDatabase().CreateCollectionAsync(collectionName, new CreateCollectionOptions<BsonDocument> { Validator = new BsonDocument("$jsonSchema", schema) }, cancellationToken);
                _logger.Information("Created MongoDB collection {CollectionName}", collectionName);
            }
            else if (storedSchema != null && !storedSchema.Equals(schema))
            {
                await migrationManager.UpdateValidationSchemaAsync(collectionName, schema, cancellationToken: cancellationToken);
                syncFlags = MongoDbSyncFlags.Rebuilding;
                _logger.Information("Updated MongoDB validation schema of {CollectionName}", collectionName);
            }
        }

        var registration = new MongoDbTypeRegistration(typeof(T), collectionName, readOnly) { SyncFlags = syncFlags };
        // Skipping the checks means the collection is taken to exist.
        registration.SetExists();

        return Collections.TryAdd(typeof(T).GetTypeGuid(), registration);
    }

    public Task<bool> RegisterViewModelAsync<T>(CancellationToken cancellationToken) where T : IDto
    {
        return RegisterViewModelAsync<T>(null, cancellationToken);
    }

    /// <summary>
    /// Registers the serializer of T and the view named by its MongoDB collection name, which the
    /// service's migrations create. Views are never written.
    /// </summary>
    public Task<bool> RegisterViewModelAsync<T>(ProjectionDefinition<T>? projectionDefinition, CancellationToken cancellationToken) where T : IDto
    {
        GetTypeMap<T>();
        var registration = new MongoDbTypeRegistration(typeof(T), typeof(T).GetDatabaseCollectionName(DatabaseType.MongoDB), true, projectionDefinition);

        return Task.FromResult(Views.TryAdd(typeof(T).GetTypeGuid(), registration));
    }

    public IEnumerable<MongoDbTypeRegistration> GetRegisteredTypes()
    {
        return Collections.Values.Concat(Views.Values).Distinct();
    }

    private IMongoDatabase GetDatabase()
    {
        return _mongoClient().GetDatabase(_environmentService.GetDatabaseName(_mongoDbSettings));
    }

    /// <summary>
    /// The reflection serializer of T, built, given its schema and registered with the driver on
    /// first use; the classes T nests are given theirs first, so nested documents are written under
    /// the same JSON names the schema names.
    /// </summary>
    private static MongoDbTypeMap<T> GetTypeMap<T>()
    {
        lock (SerializerLock)
        {
            if (TypeMaps.TryGetValue(typeof(T), out var existing))
            {
                return (MongoDbTypeMap<T>)existing;
            }

            Building.Add(typeof(T));
            try
            {
                foreach (var nestedType in GetNestedClassTypes(typeof(T)).Where(i => !TypeMaps.ContainsKey(i) && !Building.Contains(i)))
                {
                    try
                    {
                        GetTypeMapMethod.MakeGenericMethod(nestedType).Invoke(null, null);
                    }
                    catch (TargetInvocationException)
                    {
                        // No usable constructor: the driver's own class map serializes it.
                    }
                }

                var typeMap = new MongoDbTypeMap<T>(ResolveAbstraction, ResolveTypeMap);
                typeMap.GetValidationSchema(typeof(T));
                TypeMaps.TryAdd(typeof(T), typeMap);
                BsonSerializer.TryRegisterSerializer(typeof(T), typeMap);

                return typeMap;
            }
            finally
            {
                Building.Remove(typeof(T));
            }
        }
    }

    /// <summary>
    /// The classes a type's properties hold, directly or as the items of a collection, that the
    /// schema builder describes as documents.
    /// </summary>
    private static IEnumerable<Type> GetNestedClassTypes(Type type)
    {
        foreach (var property in type.GetPublicNonStaticProperties().Where(i => !i.GetIsJsonIgnored()))
        {
            var propertyType = property.PropertyType;

            if (propertyType.IsArray)
            {
                propertyType = propertyType.GetElementType()!;
            }
            else if (propertyType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(propertyType) && !propertyType.IsTypeADictionary())
            {
                propertyType = propertyType.GenericTypeArguments[0];
            }

            if (propertyType.IsClass && !propertyType.IsAbstract && !propertyType.IsGenericTypeDefinition && propertyType != typeof(string) && propertyType != typeof(object) &&
                propertyType != typeof(Version) && propertyType != typeof(byte[]) && propertyType != typeof(System.Text.RegularExpressions.Regex) &&
                !typeof(BsonValue).IsAssignableFrom(propertyType) && !typeof(IEnumerable).IsAssignableFrom(propertyType))
            {
                yield return propertyType;
            }
        }
    }

    private static Type ResolveAbstraction(Type type)
    {
        return type == typeof(IArchiveMetadata) ? typeof(MongoDbArchiveMetadata) : type;
    }

    private static bool ResolveTypeMap(Type type, out IMongoDbTypeMap mongoDbTypeMap)
    {
        return TypeMaps.TryGetValue(type, out mongoDbTypeMap);
    }

    private static void AddTypeMap<T>(IBsonSerializer<T> serializer)
    {
        TypeMaps.TryAdd(typeof(T), (IMongoDbTypeMap)serializer);
        BsonSerializer.TryRegisterSerializer(serializer);
    }

    /// <summary>
    /// Registers the library's serializers with the driver, once per process. The metadata schema's
    /// ServiceName is limited to this service, the only one that writes its collections.
    /// </summary>
    private static void RegisterSerializers(string serviceName)
    {
        lock (SerializerLock)
        {
            if (_serializersRegistered)
            {
                return;
            }

            _serializersRegistered = true;

            BsonSerializer.TryRegisterSerializer(new GuidSerializer(BsonType.String));
            BsonSerializer.TryRegisterSerializer(new GuidSerializerNullable());
            BsonSerializer.TryRegisterSerializer(new Serializers.DecimalSerializer());
            BsonSerializer.TryRegisterSerializer(new DecimalSerializerNullable());
            BsonSerializer.TryRegisterSerializer(new Serializers.DateOnlySerializer());
            BsonSerializer.TryRegisterSerializer(new DateOnlySerializerNullable());
            BsonSerializer.TryRegisterSerializer(new TimeOnlySerializerNullable());
            BsonSerializer.TryRegisterSerializer(new JsonNodeSerializer<JsonNode>());
            BsonSerializer.TryRegisterSerializer(new JsonNodeSerializer<JsonObject>());
            BsonSerializer.TryRegisterSerializer(new JsonNodeSerializer<JsonArray>());
            BsonSerializer.TryRegisterSerializer(new JsonNodeSerializer<JsonValue>());
            AddTypeMap(new NewtonsoftSerializer<JToken>());
            AddTypeMap(new NewtonsoftSerializer<JObject>());
            AddTypeMap(new NewtonsoftSerializer<JArray>());
            AddTypeMap(new NewtonsoftSerializer<JValue>());
            AddTypeMap(new StringSerializer<Version>(v => v.ToString(), s => s == null ? null : Version.Parse(s), @"^(\d+\.\d+)(\.\d+){0,2}$"));

            var metadataSerializer = new MetadataSerializer();
            metadataSerializer.GetValidationSchema(typeof(IArchiveMetadata))["properties"][nameof(IArchiveMetadata.ServiceName)]["enum"] = new BsonArray { serviceName };
            AddTypeMap<IArchiveMetadata>(metadataSerializer);

            BsonSerializer.RegisterSerializationProvider(new ArraySerializationProvider());
            GetTypeMap<NominalEntity>();
        }
    }

    /// <summary>
    /// Gives arrays (other than byte[]) the library's ArraySerializer over their item serializer.
    /// </summary>
    private class ArraySerializationProvider : IBsonSerializationProvider
    {
        public IBsonSerializer? GetSerializer(Type type)
        {
            if (!type.IsArray || type.GetArrayRank() != 1 || type == typeof(byte[]))
            {
                return null;
            }

            var itemType = type.GetElementType()!;
            return (IBsonSerializer)Activator.CreateInstance(typeof(Serializers.ArraySerializer<>).MakeGenericType(itemType), BsonSerializer.LookupSerializer(itemType))!;
        }
    }
}
