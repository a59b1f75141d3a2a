/*
 * Reads company members through a MongoDB view that joins each member with its identity user's
 * email verification flag, a summary of its company and that company's tenant name. The class is
 * also registered for Redis under "CompanyMember" with a one-hour lifetime. CreateViewIfNotExists
 * compares the version stored in the migration record with the MongoDB version on the attribute.
 * It returns when the stored version is current, and otherwise drops and recreates the view and
 * writes the new version back.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.ValueObjects;

using MongoDB.Bson;
using MongoDB.Driver;

using System.Diagnostics;

using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies.MemberCompanyDetails;

[DatabaseModelProperties(
    database: DatabaseType.Redis,
    Version = "1.0",
    TimeToLiveSeconds = 3600,
    CollectionName = "CompanyMember")]
[DatabaseModelProperties(
    database: DatabaseType.MongoDB,
    Version = "1.2",
    CollectionName = "MemberCompanyDetail")]
public class MemberCompanyDetail : ICacheableDto
{
    [JsonConstructor]
    public MemberCompanyDetail(Guid id, PersonalName name, string email, string phoneNumber, string department, Guid? identityUserId, Guid? customerId, bool emailVerified, bool isDeleted, MemberCompany company)
    {
        Id = id;
        Name = name;
        Email = email;
        PhoneNumber = phoneNumber;
        Department = department;
        IdentityUserId = identityUserId;
        CustomerId = customerId;
        EmailVerified = emailVerified;
        IsDeleted = isDeleted;
        Company = company;
    }

    private MemberCompanyDetail() { }

    public Guid Id { get; }
    public PersonalName Name { get; }
    public string Email { get; }
    public string PhoneNumber { get; }
    public string Department { get; }
    public Guid? IdentityUserId { get; }
    public Guid? CustomerId { get; }
    /// <summary>
    /// Not a CompanyMember field: the view takes it from the first joined IdentityUser document.
    /// </summary>
    public bool EmailVerified { get; }
    public bool IsDeleted { get; }
    public MemberCompany Company { get; }

    public static async Task CreateViewIfNotExists(MongoDbMigrationManager mongoDbMigrationManager, CancellationToken cancellationToken)
    {
        // Started before any database call, so Elapsed covers listing, dropping and creating the
        // view.
        var stopwatch = Stopwatch.StartNew();

        var mongoDatabase = mongoDbMigrationManager.Database;

        // Both values come from the MongoDB attribute, so raising its Version, for example from
        // 1.2 to 1.3, makes the next call rebuild the view.
        var viewName = typeof(MemberCompanyDetail).GetDatabaseCollectionName(DatabaseType.MongoDB);
        var expectedVersion = typeof(MemberCompanyDetail).GetDatabaseVersion(DatabaseType.MongoDB);

        // Listing collections filtered by name returns the view's entry when it exists;
        // FirstOrDefaultAsync gives null otherwise.
        var filter = Builders<BsonDocument>.Filter.Eq("name", viewName);
        var currentView = await (await mongoDatabase
            .ListCollectionsAsync(new ListCollectionsOptions { Filter = filter }, cancellationToken))
            ?.FirstOrDefaultAsync(cancellationToken)!;

        var migrationData = await mongoDbMigrationManager.GetMigrationDataAsync(viewName, cancellationToken);

        // Skips the rebuild only when a record exists and holds a parsable Version at least as
        // high as the expected one. For example, a stored "1.2" against an expected 1.2 returns,
        // while a stored "1.1" does not. A missing Version key or an unparsable value falls
        // through to a rebuild.
        if (migrationData != null
            && migrationData.Data.TryGetPropertyValue("Version", out var versionNode)
            && Version.TryParse((string)versionNode!, out var storedVersion)
            && storedVersion >= expectedVersion)
        {
            // No need to do anything since we have the most recent version of the view.
            return;
        }

        // The old definition is dropped so the new pipeline can be created under the same name.
        if (currentView != null)
        {
            await mongoDatabase.DropCollectionAsync(viewName, cancellationToken);
        }

        // The stages run in order on each read. First, join IdentityUser on IdentityUserId,
        // keeping only EmailVerified, and lift the first match's flag to the top level. Next, join
        // Company on CompanyId, projecting the MemberCompany fields and computing InvoiceAddress
        // as the Address of the first entry whose AddressType is 1. Then join Tenant on
        // Company.TenantId, which depends on the Company join coming first. After that, replace
        // the Company array with its first element merged with TenantName. Finally, drop the
        // helper arrays and CompanyId.
        BsonDocument[] viewPipeline =
        [
            new BsonDocument("$lookup", new BsonDocument
            {
                { "as", "IdentityUser" },
                { "from", "IdentityUser" },
                { "foreignField", "Id" },
                { "localField", "IdentityUserId" },
                { "pipeline", new BsonArray { new BsonDocument("$project", new BsonDocument { { "_id", 0 }, { "EmailVerified", 1 } }) } }
            }),
            new BsonDocument("$addFields", new BsonDocument("EmailVerified", new BsonDocument("$arrayElemAt", new BsonArray
            {
                "$IdentityUser.EmailVerified",
                0
            }))),
            new BsonDocument("$lookup", new BsonDocument
            {
                { "as", "Company" },
                { "from", "Company" },
                { "foreignField", "Id" },
                { "localField", "CompanyId" },
                { "pipeline", new BsonArray
                    {
                        new BsonDocument("$project", new BsonDocument
                        {
                            { "_id", 0 },
                            { "Id", 1 },
                            { "TenantId", 1 },
                            { "Name", 1 },
                            { "BusinessNumber", 1 },
                            { "InvoiceEmail", 1 },
                            { "InvoiceAddress", new BsonDocument("$let", new BsonDocument
                                {
                                    { "vars", new BsonDocument("firstActive", new BsonDocument("$first", new BsonDocument("$filter", new BsonDocument
                                        {
                                            { "input", "$Addresses" },
                                            { "as", "address" },
                                            { "cond", new BsonDocument("$eq", new BsonArray { "$$address.AddressType", 1 }) }
                                        })))
                                    },
                                    { "in", "$$firstActive.Address" }
                                })
                            },
                            { "OriginatingOutletId", 1 },
                            { "DefaultInvoiceReferenceNote", 1 },
                            { "Status", 1 }
                        })
                    }
                }
            }),
            new BsonDocument("$lookup", new BsonDocument
            {
                { "as", "Tenant" },
                { "from", "Tenant" },
                { "foreignField", "Id" },
                { "localField", "Company.TenantId" },
                { "pipeline", new BsonArray { new BsonDocument("$project", new BsonDocument { { "_id", 0 }, { "Id", 1 }, { "Name", 1 } }) } }
            }),
            new BsonDocument("$addFields", new BsonDocument("Company", new BsonDocument("$mergeObjects", new BsonArray
            {
                new BsonDocument("$arrayElemAt", new BsonArray { "$Company", 0 }),
                new BsonDocument("TenantName", new BsonDocument("$arrayElemAt", new BsonArray { "$Tenant.Name", 0 }))
            }))),
            new BsonDocument("$project", new BsonDocument { { "IdentityUser", 0 }, { "Tenant", 0 }, { "CompanyId", 0 } })
        ];

        // The view reads from the collection named for CompanyMember, and MongoDB evaluates the
        // pipeline at query time rather than storing results.
        await mongoDatabase.CreateViewAsync<BsonDocument, BsonDocument>
        (
            viewName,
            typeof(CompanyMember).GetDatabaseCollectionName(DatabaseType.MongoDB),
            viewPipeline, options: new CreateViewOptions<BsonDocument>(), cancellationToken: cancellationToken
        );

        migrationData.Elapsed = stopwatch.Elapsed;
        // TimesRan rises only on rebuilds, since the up-to-date path returns before reaching here.
        migrationData.TimesRan++;
        migrationData.LastRunTime = DateTime.UtcNow;
        // Version is removed before being added so that Add never meets an existing key. It is
        // stored as a string, matching the parse above.
        migrationData.Data.Remove("Version");
        migrationData.Data.Add("Version", expectedVersion.ToString());
        await mongoDbMigrationManager.UpdateMigrationAsync(migrationData, cancellationToken);
    }
}
