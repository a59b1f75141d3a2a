/*
 * Builds and versions a MongoDB view that gives one row per active identity user, with an admin
 * flag, active tenant memberships, outlets and permission groups, and declares the record type
 * those rows map to. CreateView reads the migration record kept by the migration manager and
 * returns early if the stored version already meets the expected one. Otherwise it ensures indexes
 * on the user collection, drops any existing view and recreates it from an aggregation pipeline
 * over IdentityUser. It then writes the elapsed time, run count and new version back through the
 * same manager. Both paths return the view name.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Models.IdentityUsers;
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using MongoDB.Driver;
using MongoDB.Bson;
using System.Text.Json.Nodes;

namespace Weltetor.Wildcat.Shared.MongoDb.Services.Permissions
{
    /// <summary>
    /// Ties this type to the IdentityUserAdminCheck name for MongoDB, the same name CreateView
    /// gives the view, so the view's rows are read as MongoDbPermissionUser.
    /// </summary>
    [DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "IdentityUserAdminCheck", Version = "1.0")]
    public class MongoDbPermissionUser : PermissionUser
    {
        /// <summary>
        /// System.Text.Json builds instances through this constructor, matching parameters to JSON
        /// properties by name; every argument goes unchanged to PermissionUser, and no logic of its
        /// own runs here.
        /// </summary>
        [JsonConstructor]
        public MongoDbPermissionUser(
            Guid identityUserId,
            IReadOnlyCollection<PermissionUserAuthentication> authentications,
            PersonalName name,
            string email,
            bool isAdmin,
            IReadOnlyCollection<PermissionTenantUser> tenantUsers,
            IReadOnlyCollection<PermissionOutlet> outlets,
            IReadOnlyCollection<PermissionGroup> permissionGroups
            ) : base(
                identityUserId,
                authentications,
                name,
                email,
                isAdmin,
                tenantUsers,
                outlets,
                permissionGroups)
        {
            
        }

        /// <summary>
        /// Idempotent per version: a run either returns early or rebuilds the view and records
        /// expectedVersion, so raising that constant is what forces the next call to recreate the
        /// view.
        /// </summary>
        public static async Task<string> CreateView(
            MongoDbMigrationManager mongoDbMigrationManager,
            CancellationToken cancellationToken)
        {
            // Started before any database work, so the recorded Elapsed includes the existence
            // check, index creation, drop and create.
            var stopwatch = Stopwatch.StartNew();

            // The same string is the view name, the filter for the existence check, the key for
            // the migration record and the return value; changing it in one place only would split
            // those apart.
            var viewName = "IdentityUserAdminCheck";
            // The database comes from the migration manager, so the view, the indexes and the
            // migration record all live in one database.
            var database = mongoDbMigrationManager.Database;

            // Get current version
            Version expectedVersion = new("1.3");

            // Check if view exists
            var collectionCursor = await database.ListCollectionsAsync(new ListCollectionsOptions
            {
                Filter = new FilterDefinitionBuilder<BsonDocument>().Eq("name", viewName)
            }, cancellationToken);
            // Holds the collection-info document for an existing view or collection with this
            // name, or null if none exists; it is captured before the version check and used later
            // to decide whether to drop.
            var currentView = await collectionCursor?.FirstOrDefaultAsync(cancellationToken)!;

            // Check migration
            var migrationData = await mongoDbMigrationManager.GetMigrationDataAsync(viewName, cancellationToken);
            // A missing migration record skips the version check, so the rebuild runs.
            if (migrationData is not null)
            {
                // Version compares numerically per component: a stored "1.2" is below 1.3 and
                // leads to a rebuild, while "1.3" or "1.10" returns at once. A missing or
                // unparsable "Version" also falls through to the rebuild.
                if (migrationData.Data.TryGetPropertyValue("Version", out var versionNode)
                    && Version.TryParse((string)versionNode, out var version) && version >= expectedVersion)
                {
                    // Nothing is touched on this path: no index check, no drop, and the migration
                    // record is not updated.
                    return viewName;
                }
            }

            // Indices
            MongoDbIndexData[] userIndices = [
                new("Deleted", "Deleted", SortDirection.Ascending, false),
                new("Disabled", "Disabled", SortDirection.Ascending, false)
            ];
            // These ascending indexes on Deleted and Disabled in the identity-user collection
            // serve the pipeline's first $match, which keeps only users where both fields are null
            // or absent.
            await mongoDbMigrationManager.EnsureIndicesAsync(typeof(IdentityUser).GetDatabaseCollectionName(DatabaseType.MongoDB), userIndices, cancellationToken);

            // Delete existing view
            if (currentView is not null)
            {
                // The view is dropped before it is recreated because the definition of an existing
                // view is not replaced here. Between this drop and CreateViewAsync the name
                // briefly does not exist for readers.
                await database.DropCollectionAsync(viewName, cancellationToken);
            }

            // Create pipeline
            BsonDocument[] pipeline = [
                new BsonDocument("$match",
                    new BsonDocument
                        {
                            { "Deleted", BsonNull.Value },
                            { "Disabled", BsonNull.Value }
                        }),
                new BsonDocument("$project",
                    new BsonDocument
                        {
                            { "IdentityUserId", "$Id" },
                            { "Authentications", 1 },
                            { "Name", 1 },
                            { "Email", "$Email.Email" }
                        }),
                new BsonDocument("$lookup",
                    new BsonDocument
                    {
                        { "from", "AdminUser" },
                        { "localField", "IdentityUserId" },
                        { "foreignField", "IdentityUserId" },
                        { "as", "Admins" }
                    }),
                new BsonDocument("$project",
                    new BsonDocument
                        {
                            { "_id", 0 },
                            { "IdentityUserId", 1 },
                            { "Authentications", 1 },
                            { "Name", 1 },
                            { "Email", 1 },
                            { "IsAdmin", new BsonDocument("$anyElementTrue",
                                new BsonDocument("$map",
                                    new BsonDocument
                                        {
                                            { "input", "$Admins" },
                                            { "as", "admin" },
                                            { "in", new BsonDocument("$eq",
                                               new BsonArray
                                               {
                                                   "$$admin.Deleted",
                                                   BsonNull.Value
                                               }) }
                                        }))
                            }
                        }),
                new BsonDocument("$lookup",
                    new BsonDocument
                    {
                        { "from", "TenantUser" },
                        { "localField", "IdentityUserId" },
                        { "foreignField", "IdentityUserId" },
                        { "as", "TenantUsers" },
                        { "pipeline", new BsonArray {
                            new BsonDocument("$match", new BsonDocument
                            {
                                { "$expr",
                                    new BsonDocument("$and",
                                        new BsonArray
                                        {
                                            new BsonDocument("$eq",
                                            new BsonArray
                                            {
                                                "$Deleted",
                                                BsonNull.Value
                                            }),
                                            new BsonDocument("$eq",
                                            new BsonArray
                                            {
                                                "$Disabled",
                                                BsonNull.Value
                                            })
                                        })
                                }
                            }),
                            new BsonDocument("$project",
                                new BsonDocument
                                {
                                    { "_id", 0 },
                                    { "Id", 1 },
                                    { "TenantId", 1 },
                                    { "Authentications", 1 },
                                    { "IntegrationId", 1 },
                                    { "IntegrationType", 1 },
                                    { "OutletIds", new BsonDocument
                                        ("$filter",
                                            new BsonDocument
                                            {
                                                { "input", new BsonDocument("$map",
                                                        new BsonDocument
                                                        {
                                                            { "input", "$Outlets" },
                                                            { "as", "outlet" },
                                                            { "in", "$$outlet.OutletId" }
                                                        }) },
                                                { "as", "outletId" },
                                                { "cond", new BsonDocument("$ne", new BsonArray
                                                {
                                                    "$$outletId",
                                                    BsonNull.Value
                                                }) }
                                            })
                                    },
                                    { "IsTenantAdmin", 1 },
                                    { "PermissionGroups", new BsonDocument("$map", new BsonDocument
                                    {
                                        { "input", "$PermissionGroups" },
                                        { "as", "pg" },
                                        { "in", new BsonDocument
                                        {
                                            { "Id", "$$pg.PermissionGroupId" },
                                            { "OutletId", "$$pg.OutletId" }
                                        } }
                                    }
                                    ) }
                                })
                        }
                        }
                    }),
                new BsonDocument("$lookup",
                    new BsonDocument
                    {
                        { "from", "Outlet" },
                        { "localField", "TenantUsers.TenantId" },
                        { "foreignField", "TenantId" },
                        { "as", "Outlets" },
                        { "pipeline", new BsonArray {
                            new BsonDocument("$match", new BsonDocument
                            {
                                { "$expr", new BsonDocument("$and",
                                    new BsonArray
                                        {
                                            new BsonDocument("$eq",
                                            new BsonArray
                                            {
                                                "$Deleted",
                                                BsonNull.Value
                                            }),
                                            new BsonDocument("$eq",
                                            new BsonArray
                                            {
                                                "$Disabled",
                                                BsonNull.Value
                                            })
                                        })
                                    }    
                            }),
                            new BsonDocument("$project",
                                new BsonDocument
                                {
                                    { "_id", 0 },
                                    { "Id", 1 },
                                    { "TenantId", 1 },
                                })
                        }}
                    }
                ),
                new BsonDocument("$addFields",
                    new BsonDocument("PermissionGroups", new BsonDocument("$reduce",
                        new BsonDocument
                            {
                                { "input", "$TenantUsers" },
                                { "initialValue", new BsonArray() },
                                { "in", new BsonDocument
                                    ("$setUnion",
                                        new BsonArray
                                        {
                                            "$$value",
                                            "$$this.PermissionGroups.Id"
                                        })
                                }
                            }))),
                new BsonDocument("$lookup",
                    new BsonDocument
                    {
                        { "from", "PermissionGroup" },
                        { "localField", "PermissionGroups" },
                        { "foreignField", "Id" },
                        { "as", "PermissionGroups" },
                        { "pipeline", new BsonArray {
                            new BsonDocument("$project",
                                new BsonDocument
                                {
                                    { "_id", 0 },
                                    { "Id", 1 },
                                    { "Name", 1 },
                                    { "Permissions", 1 },
                                    { "Type", 1 },
                                    { "TenantId", 1 }
                                })
                        }}
                    }
                )
            ];

            // Create view
            PipelineDefinition<BsonDocument, BsonDocument> pipeline2 = pipeline;
            // The pipeline keeps users where Deleted and Disabled are null, renames Id to
            // IdentityUserId and flattens Email.Email. It joins AdminUser, and IsAdmin is true
            // only if some joined record has Deleted equal to null; with no admin records
            // $anyElementTrue yields false. It then joins active TenantUsers with non-null
            // OutletIds and {Id, OutletId} groups, and joins active Outlets whose TenantId matches
            // any membership's TenantId.
            await database.CreateViewAsync<BsonDocument, BsonDocument>(
                viewName: viewName,
                viewOn: "IdentityUser",
                pipeline: pipeline2,
                options: new CreateViewOptions<BsonDocument>(),
                cancellationToken: cancellationToken);

            // Save migration
            migrationData.Elapsed = stopwatch.Elapsed;
            // The run count grows only when the view is actually rebuilt, because the early return
            // skips this block.
            migrationData.TimesRan++;
            // Stored in UTC, taken after the view creation has finished.
            migrationData.LastRunTime = DateTime.UtcNow;
            // JsonObject.Add throws if the key already exists, so any old "Version" is removed
            // first; this makes the write work both for a first run and for an upgrade.
            migrationData.Data.Remove("Version");
            // The stored string, for example "1.3", is the value the check near the top parses and
            // compares on the next call.
            migrationData.Data.Add("Version", expectedVersion.ToString());
            // The record is saved only after the view is created, so if creation throws, the old
            // version stays stored and the next call tries the rebuild again.
            await mongoDbMigrationManager.UpdateMigrationAsync(migrationData, cancellationToken);

            // The same name as on the early-return path, so callers query the view by the returned
            // value no matter which path ran.
            return viewName;
        }
    }
}
