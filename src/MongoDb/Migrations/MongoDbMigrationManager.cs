/*
 * Wraps an IMongoDatabase with helpers for migrations: per-migration records in the "_migrations"
 * collection, named single-field indexes, collection validators, and projection views for DTO
 * types. GetMigrationDataAsync inserts a record on first lookup, so callers always get a stored
 * record they can change and hand back to UpdateMigrationAsync, which replaces it by name. The
 * collection-info helpers all go through GetCollectionByNameAsync, and each returns null or
 * CollectionType.None when the collection does not exist. The constructor is internal, so only
 * code in this assembly can create instances.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

public sealed class MongoDbMigrationManager
{
  internal MongoDbMigrationManager(IMongoDatabase mongoDatabase)
  {
    Database = mongoDatabase;
  }

  public IMongoDatabase Database { get; }

  /// <summary>
  /// Reads the first record whose Name matches; when there is none, it inserts a new record with
  /// TimesRan 0 and an empty Data object and returns that, so the result is never null.
  /// </summary>
  public async Task<MongoDbMigrationData> GetMigrationDataAsync(string name, CancellationToken cancellationToken)
  {
    var collection = Database.GetCollection<MongoDbMigrationData>("_migrations", new MongoCollectionSettings());
    var filter = new FilterDefinitionBuilder<MongoDbMigrationData>()
      .Where(i => i.Name == name);
    MongoDbMigrationData? migrationData;

    using (var migrationDataCursor = await collection.FindAsync(filter, null, cancellationToken))
    {
      migrationData = migrationDataCursor.FirstOrDefault(cancellationToken);
    }

    if (migrationData == null)
    {
      migrationData = new MongoDbMigrationData()
      {
        Id = ObjectId.GenerateNewId(),
        Name = name,
        TimesRan = 0,
        Data = new()
      };

      await collection.InsertOneAsync(migrationData, new InsertOneOptions(), cancellationToken);
    }

    return migrationData;
  }

  /// <summary>
  /// Replaces the whole stored document whose Name matches; without an upsert option, a name that
  /// was never stored changes nothing.
  /// </summary>
  public async Task UpdateMigrationAsync(MongoDbMigrationData migrationData, CancellationToken cancellationToken)
  {
    var collection = Database.GetCollection<MongoDbMigrationData>("_migrations", new MongoCollectionSettings());
    var filter = new FilterDefinitionBuilder<MongoDbMigrationData>()
      .Where(i => i.Name == migrationData.Name);
    await collection.ReplaceOneAsync(filter, migrationData, cancellationToken: cancellationToken);
  }

  /// <summary>
  /// For each entry, an index that already has the requested name is kept as is, even if its field,
  /// direction or uniqueness differ. Otherwise the first index whose key contains the field is
  /// dropped and a single-field index is created. Example: for an entry on Email, Ascending,
  /// Unique, named "Email_unique", while only "Email_1" on {Email: 1} exists, "Email_1" is dropped
  /// and a unique "Email_unique" index is created.
  /// </summary>
  public async Task EnsureIndicesAsync(string collectionName, ICollection<MongoDbIndexData> indexData, CancellationToken cancellationToken)
  {
    var collection = Database.GetCollection<BsonDocument>(collectionName, new MongoCollectionSettings());
    var indices = await collection.Indexes.List(cancellationToken).ToListAsync(cancellationToken);

    foreach (var item in indexData)
    {
      if (indices.Any(i => i["name"] == item.IndexName))
      {
        continue;
      }

      var existingIndex = indices.FirstOrDefault(i => i["key"].IsBsonDocument && i["key"].AsBsonDocument.Contains(item.FieldName));

      if (existingIndex != null)
      {
        await collection.Indexes.DropOneAsync(existingIndex["name"].ToString(), cancellationToken);
        // The list is read again so that later entries no longer see the dropped index.
        indices = await collection.Indexes.List(cancellationToken).ToListAsync(cancellationToken);
      }

      IndexKeysDefinition<BsonDocument>? keys = null;

      switch (item.Direction)
      {
        case SortDirection.Ascending:
          keys = new IndexKeysDefinitionBuilder<BsonDocument>().Ascending(item.FieldName);
          break;
        case SortDirection.Descending:
          keys = new IndexKeysDefinitionBuilder<BsonDocument>().Descending(item.FieldName);
          break;
        default:
          // Throwing here stops the loop; entries before this one have already been applied.
          throw new NotSupportedException($"Direction {item.Direction} is not supported!");
      }

      var options = new CreateIndexModel<BsonDocument>(keys, new CreateIndexOptions()
      {
        Unique = item.Unique,
        Name = item.IndexName
      });

      await collection.Indexes.CreateOneAsync(options, new CreateOneIndexOptions(), cancellationToken);
    }
  }

  /// <summary>
  /// Uses listCollections filtered by name and returns that entry (name, type, options and so on),
  /// or null when nothing has that name.
  /// </summary>
  public async Task<BsonDocument?> GetCollectionByNameAsync(string name, CancellationToken cancellationToken)
  {
    var filter = new FilterDefinitionBuilder<BsonDocument>()
      .Eq("name", name);
    return await (await Database.ListCollectionsAsync(new ListCollectionsOptions { Filter = filter }, cancellationToken))?.FirstOrDefaultAsync(cancellationToken);
  }

  public async Task<IReadOnlyCollection<string>> GetAllCollectionNamesAsync(CancellationToken cancellationToken)
  {
    // listCollectionNames returns views as well as ordinary collections.
    return await (await Database.ListCollectionNamesAsync(cancellationToken: cancellationToken))?.ToListAsync(cancellationToken);
  }

  public async Task<BsonDocument?> GetValidationSchemaAsync(string collectionName, CancellationToken cancellationToken)
  {
    var collectionInfo = await GetCollectionByNameAsync(collectionName, cancellationToken);

    if (collectionInfo == null)
    {
      return null;
    }

    // Walks options.validator.$jsonSchema; if any level is missing or is not a document, for
    // example a validator written only with query operators, the result is null.
    if (collectionInfo.TryGetElement("options", out var optionsElement) &&
        optionsElement.Value.IsBsonDocument &&
        optionsElement.Value.AsBsonDocument.TryGetElement("validator", out var validatorElement) &&
        validatorElement.Value.IsBsonDocument &&
        validatorElement.Value.AsBsonDocument.TryGetElement("$jsonSchema", out var jsonSchemaElement) &&
        jsonSchemaElement.Value.IsBsonDocument)
    {
      return jsonSchemaElement.Value.AsBsonDocument;
    }

    return null;
  }

  /// <summary>
  /// Keeps any other validator operators and swaps only the $jsonSchema part; a null schema removes
  /// just that part. Returns null and changes nothing if the collection is missing or has no
  /// validator document, so it cannot add a validator to a collection that has none. Otherwise it
  /// returns the collMod reply.
  /// </summary>
  public async Task<BsonDocument?> UpdateValidationSchemaAsync(string collectionName, BsonDocument? validationSchema, string validationLevel = "strict",
    string validationAction = "error", CancellationToken cancellationToken = default)
  {
    var collectionInfo = await GetCollectionByNameAsync(collectionName, cancellationToken);

    if (collectionInfo == null)
    {
      return null;
    }

    BsonDocument validatorDocument;

    if (collectionInfo.TryGetElement("options", out var optionsElement) &&
        optionsElement.Value.IsBsonDocument &&
        optionsElement.Value.AsBsonDocument.TryGetElement("validator", out var validatorElement) &&
        validatorElement.Value.IsBsonDocument)
    {
      validatorDocument = validatorElement.Value.AsBsonDocument;
    }
    else
    {
      return null;
    }

    // Removed first so the Add below does not meet an existing $jsonSchema element.
    if (validatorDocument.Contains("$jsonSchema"))
    {
      validatorDocument.Remove("$jsonSchema");
    }

    if (validationSchema != null)
    {
      validatorDocument.Add("$jsonSchema", validationSchema);
    }

    var command = new BsonDocumentCommand<BsonDocument>(
      new BsonDocument
      {
        { "collMod", collectionName },
        { "validator", validatorDocument },
        { "validationLevel", validationLevel },
        { "validationAction", validationAction }
      });

    return await Database.RunCommandAsync(command, cancellationToken: cancellationToken);
  }

  /// <summary>
  /// Maps the info document's "type": "collection" becomes Collection and "view" becomes View. Any
  /// other string, a missing field or a missing collection all give None.
  /// </summary>
  public async Task<CollectionType> GetCollectionTypeAsync(string name, CancellationToken cancellationToken)
  {
    var collectionInfo = await GetCollectionByNameAsync(name, cancellationToken);

    if (collectionInfo == null)
    {
      return CollectionType.None;
    }

    if (collectionInfo.TryGetValue("type", out var typeValue) && typeValue.IsString)
    {
      var collectionType = typeValue.AsString;

      return collectionType switch
      {
        "collection" => CollectionType.Collection,
        "view" => CollectionType.View,
        _ => CollectionType.None,
      };
    }

    return CollectionType.None;
  }

  public async Task<string> AutoCreateViewIfNotExistsAsync<T>(string targetCollectionName, CancellationToken cancellationToken) where T : IDto
  {
    // If the extensions return "Account" and "1.1", the view is named "Account_1.1"; a null
    // version leaves the name ending in "_".
    var viewName = $"{typeof(T).GetDatabaseCollectionName(DatabaseType.MongoDB)}_{typeof(T).GetDatabaseVersion(DatabaseType.MongoDB)?.ToString()}";
    var collectionType = await GetCollectionTypeAsync(viewName, cancellationToken);

    // The view is created only when nothing uses the name; an existing view keeps its current
    // pipeline, and its name is still returned.
    if (collectionType == CollectionType.None)
    {
      var viewDocument = CreateViewDocument<T>(viewName, targetCollectionName);
      await Database.RunCommandAsync<BsonDocument>(viewDocument);
    }

    return viewName;
  }

  /// <summary>
  /// Builds a create-view command with one $project stage that includes each name from
  /// GetJsonPropertyName. Example: properties named id and name give {id: 1, name: 1, _id: 0}.
  /// </summary>
  private BsonDocument CreateViewDocument<T>(string viewName, string sourceCollection) where T : IDto
  {
    var projection = GetAllJsonProperties(typeof(T));

    // $project keeps _id by default, so it is excluded explicitly unless the DTO itself has a
    // property named "_id".
    if (!projection.Any(i => i.Name == "_id"))
    {
      projection.Add("_id", 0);
    }

    var command = new BsonDocument
    {
      { "create", viewName },
      { "viewOn", sourceCollection },
      {
        "pipeline", new BsonArray
        {
          new BsonDocument
          {
            { "$project", projection }
          }
        }
      }
    };

    return command;
  }

  /// <summary>
  /// Adds one field set to 1 (include) for each public instance property.
  /// </summary>
  private BsonDocument GetAllJsonProperties(Type t)
  {
    var document = new BsonDocument();

    foreach (var propertyInfo in t.GetPublicNonStaticProperties())
    {
      document.Add(propertyInfo.GetJsonPropertyName(), 1);
    }

    return document;
  }

  /// <summary>
  /// None covers both a missing collection and a type this code does not recognise.
  /// </summary>
  public enum CollectionType
  {
    None,
    Collection,
    View
  }
}
