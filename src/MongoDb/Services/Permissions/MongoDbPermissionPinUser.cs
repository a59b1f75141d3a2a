/*
 * Defines the document shape of the PinIdentityUserAdminCheck view and rebuilds that view as a
 * migration, using the same version check and bookkeeping as the API token view. When the stored
 * version is absent or below the expected one, it first ensures two ascending indexes on
 * TenantUser authentication fields. It then drops any existing view and recreates it over the
 * TenantUser collection.
 */
#nullable disable
using System.Diagnostics;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "PinIdentityUserAdminCheck", Version = "1.0")]
[method: JsonConstructor]
// ReSharper disable once UnusedType.Global
public class MongoDbPermissionPinUser(
    IReadOnlyCollection<Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionTenantUserAuthentication> authentications,
    Guid tenantId, 
    Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionUser user) : Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionPinUser(authentications, tenantId, user)
{
    public static async Task<string> CreateView(MongoDbMigrationManager mongoDbMigrationManager, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();
        
        const string viewName = "PinIdentityUserAdminCheck";
        
        var mongoDatabase = mongoDbMigrationManager.Database;
        // Stored versions of 1.0 or higher skip the rebuild; raising this value forces one.
        var expectedVersion = new Version("1.0");
        
        var filter = new FilterDefinitionBuilder<BsonDocument>().Eq("name", viewName);
        var currentView = await (await mongoDatabase.ListCollectionsAsync(new ListCollectionsOptions { Filter = filter }, cancellationToken))?.FirstOrDefaultAsync(cancellationToken);

        var migrationData = await mongoDbMigrationManager.GetMigrationDataAsync(viewName, cancellationToken);

        if (
            migrationData != null
            && migrationData.Data.TryGetPropertyValue("Version", out var value)
            && Version.TryParse((string)value, out var actualVersion)
            && actualVersion >= expectedVersion)
            return viewName;

        MongoDbIndexData[] indexData =
        [
            new("Authentications.Authentication", "Authentications.Authentication", SortDirection.Ascending, false),
            new("Authentications.AuthenticationType", "Authentications.AuthenticationType", SortDirection.Ascending, false)
        ];
        
        // The TenantUser collection name comes from its model attribute and serves both as the
        // index target and as the view's source.
        var collectionName = typeof(TenantUser).GetDatabaseCollectionName(DatabaseType.MongoDB);
        // Runs only when a rebuild is due, before the old view is dropped.
        await mongoDbMigrationManager.EnsureIndicesAsync(collectionName, indexData, cancellationToken);
        
        if (currentView != null)
            await mongoDatabase.DropCollectionAsync(viewName, cancellationToken);

        // Keeps tenant users whose Deleted and Disabled fields are null or missing, that have an
        // IdentityUserId, and whose Authentications is not an empty array; a document lacking
        // Authentications also passes that $ne test. Only IdentityUserId, TenantId and
        // Authentications are kept. User becomes the first IdentityUserAdminCheck entry with the
        // same IdentityUserId, or is absent when none matches. IdentityUserId is then dropped,
        // leaving the fields the constructor takes.
        PipelineDefinition<BsonDocument, BsonDocument> pipelineDefinition = new[]
        {
            new BsonDocument("$match", new BsonDocument
            {
                { "Deleted", BsonNull.Value },
                { "Disabled", BsonNull.Value },
                { "IdentityUserId", new BsonDocument("$ne", BsonNull.Value) },
                { "Authentications", new BsonDocument("$ne", new BsonArray()) }
            }),
            new BsonDocument("$project", new BsonDocument
            {
                { "_id", 0 },
                { "IdentityUserId", 1 },
                { "TenantId", 1 },
                { "Authentications", 1 }
            }),
                    new BsonDocument("$lookup", new BsonDocument
            {
                { "from", "IdentityUserAdminCheck" },
                { "localField", "IdentityUserId" },
                { "foreignField", "IdentityUserId" },
                { "as", "User" }
            }),
            new BsonDocument("$addFields", new BsonDocument
            {
                {
                    "User", new BsonDocument("$arrayElemAt", new BsonArray { "$User", 0 })
                }
            }),
            new BsonDocument("$project", new BsonDocument("IdentityUserId", 0))
        };

        await mongoDatabase.CreateViewAsync(viewName, collectionName, pipelineDefinition, cancellationToken: cancellationToken);
        
        // Recorded only after creation succeeds, so a failure leaves the stored version unchanged
        // and the next run rebuilds.
        migrationData.Elapsed = stopwatch.Elapsed;
        migrationData.TimesRan++;
        migrationData.LastRunTime = DateTime.UtcNow;
    
        migrationData.Data.Remove("Version");
        migrationData.Data.Add("Version", expectedVersion.ToString());
    
        await mongoDbMigrationManager.UpdateMigrationAsync(migrationData, cancellationToken);
        
        return viewName;
    }
}
