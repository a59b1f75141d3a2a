/*
 * Defines the document shape of the ApiTokenPermissionCheck view and rebuilds that view as a
 * database migration. CreateView compares the version recorded in the migration data with its
 * expected version. When the record is missing or older, it drops any existing view and recreates
 * it over the ApiToken collection with an aggregation pipeline. It then records elapsed time, run
 * count, run time and the new version through the migration manager. The constructor parameters
 * correspond to the fields the pipeline outputs.
 */
#nullable disable

using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using MongoDB.Bson;
using MongoDB.Driver;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "ApiTokenPermissionCheck", Version = "1.0")]
[method: JsonConstructor]
// ReSharper disable once UnusedType.Global
public class MongoDbPermissionApiToken(
    Guid id,
    Guid accessToken,
    bool isDisabled,
    string name,
    Guid? outletId,
    Guid tenantId,
    Guid integrationId,
    IntegrationTypes integrationType, 
    Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionTenantUser tenantUser,
    Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionUser permissionCheckResult,
    IReadOnlyCollection<Guid> outletIds) 
    : Weltetor.Wildcat.Shared.Services.Permissions.Dtos.PermissionApiToken(id, accessToken, isDisabled, name, outletId, tenantId, integrationId, integrationType, tenantUser, permissionCheckResult, outletIds)
{
    public static async Task<string> CreateView(MongoDbMigrationManager mongoDbMigrationManager, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();
        
        const string viewName = "ApiTokenPermissionCheck";
        
        var mongoDatabase = mongoDbMigrationManager.Database;
        // Raising this forces a rebuild on the next run: a stored "1.3" compares lower and
        // rebuilds, while "1.4" or "1.10" compare equal or higher and return early.
        var expectedVersion = new Version("1.4");
        
        var filter = new FilterDefinitionBuilder<BsonDocument>().Eq("name", viewName);
        // Filters the database's collection list by name; currentView is null when neither a
        // collection nor a view of that name exists.
        var currentView = await (await mongoDatabase.ListCollectionsAsync(new ListCollectionsOptions { Filter = filter }, cancellationToken))?.FirstOrDefaultAsync(cancellationToken);

        var migrationData = await mongoDbMigrationManager.GetMigrationDataAsync(viewName, cancellationToken);

        // The early return needs migration data whose Version entry parses to a version at least
        // the expected one; a missing or unparsable entry falls through to a rebuild.
        if (
            migrationData != null
            && migrationData.Data.TryGetPropertyValue("Version", out var value)
            && Version.TryParse((string)value, out var actualVersion)
            && actualVersion >= expectedVersion)
            return viewName;
        
        // Creating a view under a name that already exists fails, so the old definition is dropped
        // first.
        if (currentView != null)
            await mongoDatabase.DropCollectionAsync(viewName, cancellationToken);

        // Each ApiToken keeps its own fields, and its TenantUserId is replaced by the matching
        // TenantUser documents. In those documents, OutletIds are the non-null Outlets[].OutletId
        // values, so [{OutletId:a},{OutletId:null}] gives [a], and PermissionGroups become {Id,
        // OutletId} pairs. Tokens without a tenant user are dropped, and a token matching two
        // tenant users yields two documents after the unwind. PermissionCheckResult holds the
        // IdentityUserAdminCheck entry for the user's IdentityUserId, or is absent if none
        // matches. OutletIds finally becomes the Id of every Outlet in the token's tenant.
        PipelineDefinition<BsonDocument, BsonDocument> pipelineDefinition = new[]
        {
            new BsonDocument("$project", new BsonDocument
            {
                { "_id", 0 },
                { "Integration", 1 },
                { "Name", 1 },
                { "OutletId", 1 },
                { "TenantId", 1 },
                { "IsDisabled", 1 },
                { "Id", 1 },
                { "AccessToken", 1 },
                { "IntegrationId", 1 },
                { "IntegrationType", 1 },
                { "TenantUser", "$TenantUserId" }
            }),
            new BsonDocument("$lookup", new BsonDocument
            {
                { "from", "TenantUser" },
                { "localField", "TenantUser" },
                { "foreignField", "Id" },
                {
                    "as", "TenantUser"
                },
                {
                    "pipeline", new BsonArray
                    {
                        new BsonDocument("$project", new BsonDocument
                        {
                            { "_id", 0 },
                            { "Id", 1 },
                            { "TenantId", 1 },
                            { "Authentications", 1 },
                            { "IntegrationId", 1 },
                            { "IntegrationType", 1 },
                            { "IdentityUserId", 1 },
                            {
                                "OutletIds", new BsonDocument
                                {
                                    {
                                        "$filter", new BsonDocument
                                        {
                                            {
                                                "input", new BsonDocument("$map", new BsonDocument
                                                {
                                                    { "input", "$Outlets" },
                                                    { "as", "outlet" },
                                                    { "in", "$$outlet.OutletId" }
                                                })
                                            },
                                            {
                                                "as", "outletId"
                                            },
                                            {
                                                "cond", new BsonDocument("$ne", new BsonArray { "$$outletId", BsonNull.Value })
                                            }
                                        }
                                    }
                                }
                            },
                            { "IsTenantAdmin", 1 },
                            {
                                "PermissionGroups", new BsonDocument("$map", new BsonDocument
                                {
                                    { "input", "$PermissionGroups" },
                                    { "as", "pg" },
                                    {
                                        "in", new BsonDocument
                                        {
                                            { "Id", "$$pg.PermissionGroupId" },
                                            { "OutletId", "$$pg.OutletId" }
                                        }
                                    }
                                })
                            }
                        })
                    }
                }
            }),
            new BsonDocument("$match", new BsonDocument
            {
                { "TenantUser", new BsonDocument("$ne", new BsonArray()) }
            }),
            new BsonDocument("$unwind", new BsonDocument("path", "$TenantUser")),
            new BsonDocument("$lookup", new BsonDocument
            {
                { "from", "IdentityUserAdminCheck" },
                { "localField", "TenantUser.IdentityUserId" },
                { "foreignField", "IdentityUserId" },
                { "as", "PermissionCheckResult" }
            }),
            new BsonDocument("$unwind", new BsonDocument
            {
                { "path", "$PermissionCheckResult" },
                { "preserveNullAndEmptyArrays", true } // Ensure users without a match are still included
            }),

            new BsonDocument("$lookup", new BsonDocument
            {
                { "from", "Outlet" },
                { "localField", "TenantId" },
                { "foreignField", "TenantId" },
                { "as", "OutletIds" },
                {
                    "pipeline", new BsonArray
                    {
                        new BsonDocument("$project", new BsonDocument
                        {
                            { "_id", 0 },
                            { "Id", 1 }
                        })
                    }
                }
            }),
            new BsonDocument("$addFields", new BsonDocument("OutletIds", "$OutletIds.Id"))
        };

        // The view reads from the ApiToken collection; its output fields correspond to the
        // constructor parameters, while the projected Integration field has no matching parameter.
        await mongoDatabase.CreateViewAsync(viewName, "ApiToken", pipelineDefinition, cancellationToken: cancellationToken);

        // Bookkeeping runs only after the view is created, so a failed creation leaves the old
        // version recorded and the next run tries again.
        migrationData.Elapsed = stopwatch.Elapsed;
        migrationData.TimesRan++;
        migrationData.LastRunTime = DateTime.UtcNow;
    
        // Removing first lets Add succeed whether or not a Version key already exists, since
        // adding an existing key throws.
        migrationData.Data.Remove("Version");
        migrationData.Data.Add("Version", expectedVersion.ToString());
    
        // Persists the updated record so later runs take the early return.
        await mongoDbMigrationManager.UpdateMigrationAsync(migrationData, cancellationToken);
        
        return viewName;
    }
}
