/*
 * Runs the sample service's MongoDB layer against the shared fixture. Scope creates a DI scope and
 * pulls the SampleNote collection and the connection from it. Writes through a scope's collection
 * stay in that scope's transaction until SaveChangesAsync runs on its connection. ReadAsync opens
 * a fresh scope and so sees only committed data, and InsertCommittedAsync sets up rows every later
 * scope can see. Other tests go through the service's HTTP endpoints, the migration manager, the
 * model register, the syncer under the lock manager, the recorded change consumer and the warm-up
 * step. The two probe models at the end serve only the registration test.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using SampleService;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;
using Weltetor.Wildcat.Shared.Services.Locking;
using Weltetor.Wildcat.Shared.Warmup.Steps;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.MongoDb;

/// <summary>
/// The MongoDB jobs of the sample service against the stand-in: collections, views, migrations and model
/// registration, the syncer, the change-stream watcher and the warm-up step.
/// </summary>
[Collection("MongoDb")]
public class MongoDbServerJobsTests(MongoDbStandInFixture fixture)
{
    private static readonly CancellationToken None = CancellationToken.None;

    /// <summary>
    /// The caller owns the returned scope and must dispose it; disposing it without
    /// SaveChangesAsync drops its writes, as the aborted-scope test shows.
    /// </summary>
    private (IServiceScope Scope, IMongoDbCollection<SampleNote> Notes, IMongoDbConnection Connection) Scope()
    {
        var scope = fixture.Services.CreateScope();
        return (scope, scope.ServiceProvider.GetRequiredService<IMongoDbCollection<SampleNote>>(), scope.ServiceProvider.GetRequiredService<IMongoDbConnection>());
    }

    /// <summary>
    /// Reads in a scope of its own, so it sees only what other scopes have committed.
    /// </summary>
    private async Task<SampleNote?> ReadAsync(Guid id)
    {
        var (scope, notes, _) = Scope();
        using (scope)
        {
            return await notes.FirstOrDefaultAsync(i => i.Id == id, None);
        }
    }

    /// <summary>
    /// Inserts and commits at once, so the note exists for every later scope.
    /// </summary>
    private async Task InsertCommittedAsync(SampleNote note)
    {
        var (scope, notes, connection) = Scope();
        using (scope)
        {
            await notes.InsertAsync(note, None);
            await connection.SaveChangesAsync(None);
        }
    }

    [Fact]
    public async Task Collection_WritesOfAScopeAreCommittedBySaveChanges()
    {
        var a = new SampleNote(Guid.NewGuid(), "a", DateTime.UtcNow);
        var b = new SampleNote(Guid.NewGuid(), "b", DateTime.UtcNow);
        var (scope, notes, connection) = Scope();
        using (scope)
        {
            await notes.InsertAsync(a, None);
            // b was never inserted, so this update matches nothing and returns 0.
            Assert.Equal(0, await notes.UpdateAsync(b, None));
            Assert.Equal(1, await notes.UpdateAsync(new SampleNote(a.Id, "a2", a.Created), None));
            Assert.Equal(1, await notes.SetMetadataTagAsync(i => i.Id == a.Id, "colour", "red", None));
            Assert.Equal(1, await notes.SetMetadataTagAsync(i => i.Id == a.Id, "size", "L", None));
            // The dotted path removes only the size tag, leaving colour in place.
            Assert.Equal(1, await notes.RemovePropertyAsync(i => i.Id == a.Id, "_metadata.Tags.size", None));
            // Each of these calls returns the number of documents it touched, here always the one
            // note a.
            Assert.Equal(1, await notes.SynchronizeAsync(new SampleNote(a.Id, "a3", a.Created), None));
            Assert.Equal(1, await notes.UpdateMetadataAsync(i => i.Id == a.Id, "Source", JsonValue.Create("test"), None));
            Assert.Equal(1, await notes.SetPropertyAsync(i => i.Id == a.Id, i => i.Text, "a4", None));
            // Two matches show b exists inside the scope even though its UpdateAsync returned 0;
            // the delete below then removes it.
            Assert.Equal(2, await notes.CountAsync(i => i.Id == a.Id || i.Id == b.Id, None));
            Assert.Equal(1, await notes.DeleteAsync(i => i.Id == b.Id, None));
            // A fresh scope doesn't see a yet, because nothing is committed before
            // SaveChangesAsync.
            Assert.Null(await ReadAsync(a.Id));
            await connection.SaveChangesAsync(None);
        }

        // After the commit, the last text, the remaining tag and the metadata data are all
        // visible, and b stays deleted.
        var read = await ReadAsync(a.Id);
        Assert.Equal("a4", read!.Text);
        Assert.Equal("red", read.ArchiveMetadata.Tags["colour"]);
        Assert.False(read.ArchiveMetadata.Tags.ContainsKey("size"));
        Assert.Equal("test", (string)read.ArchiveMetadata.Data["Source"]!);
        Assert.Null(await ReadAsync(b.Id));
    }

    [Fact]
    public async Task Collection_AnAbortedScopeLeavesNothingBehind()
    {
        var note = new SampleNote(Guid.NewGuid(), "dropped", DateTime.UtcNow);
        var (scope, notes, _) = Scope();
        using (scope)
        {
            await notes.InsertAsync(note, None);
            // The scope sees its own uncommitted insert.
            Assert.Equal(1, await notes.CountAsync(i => i.Id == note.Id, None));
        }

        // Disposing the scope without SaveChangesAsync discarded the insert.
        Assert.Null(await ReadAsync(note.Id));
    }

    [Fact]
    public async Task Collection_AWriteOutsideATransactionRetriesOnWriteConflict()
    {
        var note = new SampleNote(Guid.NewGuid(), "start", DateTime.UtcNow);
        await InsertCommittedAsync(note);
        var (holder, heldNotes, heldConnection) = Scope();
        var (other, otherNotes, otherConnection) = Scope();
        using (holder)
        using (other)
        {
            // The holder's uncommitted write keeps the document tied to its transaction.
            await heldNotes.SetPropertyAsync(i => i.Id == note.Id, i => i.Text, "held", None);

            // Without a transaction of its scope the write opens its own, meets the held document and retries.
            otherConnection.AbortTransaction();
            var write = otherNotes.SetPropertyAsync(i => i.Id == note.Id, i => i.Text, "retried", None);
            // Pausing 50 ms shows that the second write is still waiting on the held document
            // rather than failing.
            await Task.Delay(50);
            Assert.False(write.IsCompleted);
            // Committing the holder lets the retry through; it returns 1 and its text replaces
            // held.
            await heldConnection.SaveChangesAsync(None);
            Assert.Equal(1, await write);

            // Inside the scope's own transaction a conflict goes back to the caller.
            heldConnection.StartTransaction();
            await heldNotes.SetPropertyAsync(i => i.Id == note.Id, i => i.Text, "held again", None);
            otherConnection.StartTransaction();
            var conflict = await Assert.ThrowsAsync<MongoCommandException>(() => otherNotes.SetPropertyAsync(i => i.Id == note.Id, i => i.Text, "lost", None));
            // Code 112 is the server's WriteConflict; inside a transaction the write is not
            // retried.
            Assert.Equal(112, conflict.Code);
        }

        // held again was never committed and lost was never applied, so the retried text stays.
        Assert.Equal("retried", (await ReadAsync(note.Id))!.Text);
    }

    [Fact]
    public async Task Collection_AFailedWriteOutsideATransactionLeavesNoTransactionOpen()
    {
        var existing = new SampleNote(Guid.NewGuid(), "existing", DateTime.UtcNow);
        await InsertCommittedAsync(existing);
        var later = new SampleNote(Guid.NewGuid(), "later", DateTime.UtcNow);
        var (scope, notes, connection) = Scope();
        using (scope)
        {
            connection.AbortTransaction();
            // The server refuses a change to _id of an existing document; the test then checks
            // that this failed write, made outside a transaction, left none open.
            await Assert.ThrowsAnyAsync<MongoServerException>(() => notes.SetPropertyAsync(i => i.Id == existing.Id, "_id", ObjectId.GenerateNewId(), None));
            await notes.InsertAsync(later, None);
            // A fresh scope reads the insert at once, so it committed on its own instead of
            // joining a leftover transaction.
            Assert.Equal("later", (await ReadAsync(later.Id))?.Text);
        }
    }

    [Fact]
    public async Task ViewsAndJson_ReadWhatTheSyncerArchived()
    {
        // The endpoint stores the note through the service and returns its id as the body.
        var id = await (await fixture.Client.PostAsync("/mongo/notes?text=through%20the%20view", null)).Content.ReadFromJsonAsync<Guid>();

        var listed = await fixture.Client.GetFromJsonAsync<JsonArray>("/mongo/notes");
        Assert.Contains(listed!, i => (Guid)i!["id"]! == id && (string)i["text"]! == "through the view");

        using var scope = fixture.Services.CreateScope();
        var view = scope.ServiceProvider.GetRequiredService<IMongoDBView<SampleNoteSummary>>();
        Assert.Equal("through the view", (await view.FirstOrDefaultAsync(i => i.Id == id, None))!.Text);
        Assert.Equal(1, await view.CountAsync(i => i.Id == id, None));
        Assert.True(await view.AnyAsync(i => i.Text == "through the view", None));
        // Distinct over Text, filtered to this id, yields the note's text.
        Assert.Contains("through the view", await view.DistinctAsync<string>("Text", Builders<SampleNoteSummary>.Filter.Eq(i => i.Id, id), None));

        // GetJson reads the raw SampleNote collection as JSON, where Id is stored as a string,
        // hence the ToString comparisons.
        var json = scope.ServiceProvider.GetRequiredService<IMongoDbConnection>().GetJson("SampleNote");
        var document = await json.FirstOrDefaultAsync(i => i["Id"] == (object)id.ToString(), None);
        Assert.Equal("through the view", (string)document!["Text"]!);
        Assert.Equal(1, await json.CountAsync(i => i["Id"] == (object)id.ToString(), None));
    }

    [Fact]
    public async Task Migrations_RanOnceAndRegisteredTheModels()
    {
        var manager = (MongoDbManager)fixture.Services.GetRequiredService<IMongoDbManager>();
        // A new migration manager reads the migration state recorded at startup.
        var migrations = manager.GetMigrationService().GetNewMigrationManager();

        var summaryMigration = await migrations.GetMigrationDataAsync("SampleNoteSummaryView", None);
        // TimesRan of 1 means the view migration ran only once, at the fixture's single startup.
        Assert.Equal(1, summaryMigration.TimesRan);
        Assert.Equal("1.3", (string)(await migrations.GetMigrationDataAsync("IdentityUserAdminCheck", None)).Data["Version"]!);
        Assert.Equal("1.4", (string)(await migrations.GetMigrationDataAsync("ApiTokenPermissionCheck", None)).Data["Version"]!);
        foreach (var view in new[] { "SampleNoteSummary", "IdentityUserAdminCheck", "ApiTokenPermissionCheck", "PinIdentityUserAdminCheck" })
        {
            // Each of the four names must exist as a view, not as a collection.
            Assert.Equal(MongoDbMigrationManager.CollectionType.View, await migrations.GetCollectionTypeAsync(view, None));
        }

        var schema = ((IMongoDbTypeMap)BsonSerializer.LookupSerializer<SampleNote>()).GetValidationSchema(typeof(SampleNote));
        // The collection's stored validator must equal the schema built from SampleNote's
        // registered serializer.
        Assert.Equal(schema, await migrations.GetValidationSchemaAsync("SampleNote", None));
        Assert.Subset(manager.GetModelRegister().GetRegisteredTypes().Select(i => i.Type).ToHashSet(),
            new HashSet<Type> { typeof(SampleNote), typeof(SampleNoteSummary), typeof(MongoDbPermissionUser), typeof(MongoDbPermissionApiToken), typeof(MongoDbPermissionPinUser) });
    }

    [Fact]
    public async Task ModelRegistration_ChangedSchemaSetsSyncFlagsAndReadOnlyModelsGetAView()
    {
        var manager = (MongoDbManager)fixture.Services.GetRequiredService<IMongoDbManager>();
        var register = (MongoDbModelRegister)manager.GetModelRegister();
        var migrations = manager.GetMigrationService().GetNewMigrationManager();
        // Pre-creates SchemaProbe with a bare object schema, so registration meets a validator
        // that differs from the model's.
        await migrations.Database.CreateCollectionAsync("SchemaProbe", new CreateCollectionOptions<BsonDocument> { Validator = new BsonDocument("$jsonSchema", new BsonDocument("bsonType", "object")) });

        Assert.True(await register.RegisterLibraryModelAsync<SchemaProbe>(false, false, None));
        // The changed schema marks the collection as Rebuilding and replaces the validator with
        // the model's own.
        Assert.Equal(MongoDbSyncFlags.Rebuilding, register.Collections[typeof(SchemaProbe).GetTypeGuid()].SyncFlags);
        var schema = ((IMongoDbTypeMap)BsonSerializer.LookupSerializer<SchemaProbe>()).GetValidationSchema(typeof(SchemaProbe));
        Assert.Equal(schema, await migrations.GetValidationSchemaAsync("SchemaProbe", None));

        // With the first argument true, the model gets a name carrying its Version and is created
        // as a view, which the test name ties to read-only models.
        Assert.True(await register.RegisterLibraryModelAsync<ReadOnlyProbe>(true, false, None));
        Assert.Equal("ReadOnlyProbe_1.0", register.Collections[typeof(ReadOnlyProbe).GetTypeGuid()].CollectionName);
        Assert.Equal(MongoDbMigrationManager.CollectionType.View, await migrations.GetCollectionTypeAsync("ReadOnlyProbe_1.0", None));
    }

    [Fact]
    public async Task Syncer_FullSyncUnderTheLockArchivesTheSourceAndDropsStaleNotes()
    {
        var stale = new SampleNote(Guid.NewGuid(), "stale", DateTime.UtcNow);
        // stale exists only in the database and not in SampleNotes, so a full sync must remove it.
        await InsertCommittedAsync(stale);

        var kept = SampleNotes.Add("kept");
        var syncer = fixture.Services.GetRequiredService<IMongoDbSyncer>();
        // While the test holds the provider's lock, the full sync leaves kept unarchived.
        await using (var held = await fixture.Services.GetRequiredService<ILockManager>().TryLockAsync(new SampleNoteProvider().LockId, None))
        {
            await syncer.SynchronizeAllAsync<SampleNote>(None);
            Assert.Null(await ReadAsync(kept.Id));
        }

        // Once the lock is released, the sync archives kept and drops stale.
        await syncer.SynchronizeAllAsync<SampleNote>(None);
        Assert.Equal("kept", (await ReadAsync(kept.Id))!.Text);
        Assert.Null(await ReadAsync(stale.Id));
    }

    [Fact]
    public async Task Watcher_HandsCommittedChangesToTheConsumer()
    {
        var id = await (await fixture.Client.PostAsync("/mongo/notes?text=watched", null)).Content.ReadFromJsonAsync<Guid>();

        // Polls up to 100 times at 50 ms, about five seconds, until the change for this id reaches
        // the recording consumer.
        for (var i = 0; i < 100 && !fixture.Changes.Received.Any(c => (string?)c.DataAfter?["Id"] == id.ToString()); i++)
        {
            await Task.Delay(50);
        }

        var change = fixture.Changes.Received.Single(c => (string?)c.DataAfter?["Id"] == id.ToString());
        // The change is an insert into SampleNote of the sample database.
        Assert.Equal((ChangeStreamOperationType.Insert, "SampleNote", "sample"), (change.OperationType, change.CollectionName, change.DatabaseName));
    }

    [Fact]
    public async Task Warmup_PingsTheServer()
    {
        // Passes if the step completes without throwing.
        await new MongoDbWarmupStep().RunAsync(fixture.Services, None);
    }
}

/// <summary>
/// Probe model whose collection the registration test pre-creates with a differing validator.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "SchemaProbe", Version = "1.0")]
[method: System.Text.Json.Serialization.JsonConstructor]
public class SchemaProbe(Guid id, string name) : IArchiveModel
{
    public Guid Id { get; } = id;
    public string Name { get; } = name;
    public IArchiveMetadata ArchiveMetadata { get; set; } = null!;
}

/// <summary>
/// Probe model registered with the first flag set, which the test expects to become a view named
/// ReadOnlyProbe_1.0.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "ReadOnlyProbe", Version = "1.0")]
[method: System.Text.Json.Serialization.JsonConstructor]
public class ReadOnlyProbe(Guid id) : IArchiveModel
{
    public Guid Id { get; } = id;
    public IArchiveMetadata ArchiveMetadata { get; set; } = null!;
}
