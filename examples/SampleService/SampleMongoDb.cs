using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Autofac;
using MongoDB.Bson;
using MongoDB.Driver;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.MongoDb;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Weltetor.Wildcat.Shared.Warmup;
using Weltetor.Wildcat.Shared.Warmup.Steps;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace SampleService;

/// <summary>
/// Joins the MongoDB layer: AddMongoDb with the sample's model set (one collection, one view, the
/// permission views), its migrations, archive-model provider and change consumer. The container wiring
/// is always made, it opens no connection; the parts that talk to a server (warm-up step, change-stream
/// watcher, permission checks, /mongo endpoints) only when "MongoDb:Enabled" is true.
/// </summary>
public static class SampleMongoDb
{
    public static void AddSampleMongoDb(this ContainerBuilder container, IConfiguration configuration)
    {
        container.RegisterInstance(configuration.GetSection("MongoDb").Get<MongoDbSettings>() ?? new MongoDbSettings()).As<IMongoDbSettings>();
        container.RegisterType<MetricsManager>().As<IMetricsManager>().SingleInstance().IfNotRegistered(typeof(IMetricsManager));
        container.AddMongoDb<SampleMongoDbModels>();

        if (!configuration.GetValue<bool>("MongoDb:Enabled"))
        {
            return;
        }

        container.RegisterType<MongoDbWarmupStep>().As<IWarmupStep>().SingleInstance();
        container.AddPermissions<HttpContextService>();
        container.Register(c => c.Resolve<IMongoDbManager>().GetMongoClient()).As<IMongoClient>().SingleInstance();
        container.RegisterType<SampleChangeConsumer>().As<IMongoDbChangeConsumerService>().SingleInstance();
        container.RegisterType<MongoDbWatchService>().As<IHostedService>()
            .UsingConstructor(typeof(Serilog.ILogger), typeof(IMongoDbSettings), typeof(IEnvironmentService), typeof(IMongoClient), typeof(IMongoDbChangeConsumerService))
            .SingleInstance();
    }

    public static void UseSampleMongoDb(this WebApplication app)
    {
        if (!app.Configuration.GetValue<bool>("MongoDb:Enabled"))
        {
            return;
        }

        // Adds a note and has the syncer write it to its archive collection.
        app.MapPost("/mongo/notes", async (string text, IMongoDbSyncer syncer, CancellationToken cancellationToken) =>
        {
            var note = SampleNotes.Add(text);
            await syncer.SynchronizeArchiveModelsAsync([note], true, cancellationToken);
            await syncer.WaitForIdleAsync(cancellationToken);
            return note.Id;
        });
        // Reads the notes back through the view.
        app.MapGet("/mongo/notes", (IMongoDBView<SampleNoteSummary> view, CancellationToken cancellationToken) => view.ToListAsync(null, 100, cancellationToken));
        // Checks the caller (bearer token or Access-Token) for a permission at a tenant, an outlet (with an optional
        // PIN override) or both, through the permission views.
        app.MapGet("/mongo/permissions", async (Guid permissionId, Guid? tenantId, Guid? outletId, string? pin, IPermissionService permissionService, CancellationToken cancellationToken) =>
        {
            IBasePermission command = (tenantId, outletId) switch
            {
                ({ } tenant, { } outlet) => new SampleOutletTenantPermission(outlet, tenant),
                ({ } tenant, null) => new SampleTenantPermission(tenant),
                _ => new SampleOutletPermission(outletId ?? Guid.Empty, pin),
            };
            var result = await permissionService.CheckPermissionAsync(command, permissionId, "No permission for this action", cancellationToken);
            return new { identityUserId = result.PermissionUser?.IdentityUserId, tenantUserId = result.TenantUser?.Id, outletId = result.Outlet?.Id };
        });
    }
}

/// <summary>
/// A note, archived in the "SampleNote" collection.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "SampleNote", Version = "1.0")]
public class SampleNote : IArchiveModel
{
    [JsonConstructor]
    public SampleNote(Guid id, string text, DateTime created)
    {
        Id = id;
        Text = text;
        Created = created;
    }

    public Guid Id { get; }
    public string Text { get; }
    public DateTime Created { get; }
    public IArchiveMetadata ArchiveMetadata { get; set; }
}

/// <summary>
/// The "SampleNoteSummary" view over the notes: Id and text only.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "SampleNoteSummary", Version = "1.0")]
public class SampleNoteSummary : IDto
{
    [JsonConstructor]
    public SampleNoteSummary(Guid id, string text)
    {
        Id = id;
        Text = text;
    }

    public Guid Id { get; }
    public string Text { get; }
}

/// <summary>
/// The sample's model set: one collection and one view.
/// </summary>
public class SampleMongoDbModels : IMongoDbModels
{
    public bool Skip => false;

    public async Task RegisterModels(IMongoDbModelRegister mongoDbModelRegister, CancellationToken cancellationToken)
    {
        await mongoDbModelRegister.RegisterLibraryModelAsync<SampleNote>(false, false, cancellationToken);
        await mongoDbModelRegister.RegisterViewModelAsync<SampleNoteSummary>(cancellationToken);
        await mongoDbModelRegister.RegisterPermissionModels(cancellationToken);
    }
}

public record SampleTenantPermission(Guid TenantId) : ITenantPermission;

public record SampleOutletPermission(Guid OutletId, string? PinOverride) : IPinPermission;

public record SampleOutletTenantPermission(Guid OutletId, Guid TenantId) : IOutletPermission, ITenantPermission;

/// <summary>
/// Creates (or, when their version is old, rebuilds) the permission views over the user, tenant-user, outlet,
/// permission-group and API-token collections; the user view first, since the other two look it up.
/// </summary>
public class SamplePermissionViewsMigration : MongoDbMigration
{
    public override string Name => "SamplePermissionViews";
    public override bool IsSingle => false;
    public override SortPosition Position => new(1);
    public override bool RunAsync => false;

    public override async Task ExecuteAsync(MongoDbMigrationManager mongoDbMigrationManager, MongoDbMigrationData mongoDbMigrationData, CancellationToken cancellationToken)
    {
        await MongoDbPermissionUser.CreateView(mongoDbMigrationManager, cancellationToken);
        await MongoDbPermissionApiToken.CreateView(mongoDbMigrationManager, cancellationToken);
        await MongoDbPermissionPinUser.CreateView(mongoDbMigrationManager, cancellationToken);
    }
}

/// <summary>
/// Creates the summary view once, before the models are registered.
/// </summary>
public class SampleNoteSummaryViewMigration : MongoDbMigration
{
    public override string Name => "SampleNoteSummaryView";
    public override bool IsSingle => true;
    public override SortPosition Position => new(0);
    public override bool RunAsync => false;

    public override async Task ExecuteAsync(MongoDbMigrationManager mongoDbMigrationManager, MongoDbMigrationData mongoDbMigrationData, CancellationToken cancellationToken)
    {
        if (await mongoDbMigrationManager.GetCollectionTypeAsync("SampleNoteSummary", cancellationToken) != MongoDbMigrationManager.CollectionType.None)
        {
            return;
        }

        await mongoDbMigrationManager.Database.CreateViewAsync<BsonDocument, BsonDocument>("SampleNoteSummary", "SampleNote",
            new[] { new BsonDocument("$project", new BsonDocument { { "_id", 0 }, { "Id", 1 }, { "Text", 1 } }) }, cancellationToken: cancellationToken);
    }
}

/// <summary>
/// The notes this sample holds: the source the syncer archives.
/// </summary>
public static class SampleNotes
{
    private static readonly ConcurrentDictionary<Guid, SampleNote> Notes = new();

    public static IReadOnlyCollection<SampleNote> All => Notes.Values.ToList();

    public static SampleNote Add(string text)
    {
        var note = new SampleNote(Guid.NewGuid(), text, DateTime.UtcNow);
        Notes[note.Id] = note;
        return note;
    }

    public static SampleNote? Get(Guid id) => Notes.TryGetValue(id, out var note) ? note : null;
}

/// <summary>
/// Full-sync source of the notes: all of them in one page; stale archived notes are deleted.
/// </summary>
public class SampleNoteProvider : IMongoDbAchiveModelProvider<SampleNote>
{
    public Guid LockId { get; } = new("6b0d2c1e-5a4f-4e57-9f3a-0c1d2e3f4a5b");

    public Task<IEnumerable<SampleNote>> SyncGetAllAsync(MongoDbSyncContext<SampleNote> mongoDbSyncContext, CancellationToken cancellationToken)
        => Task.FromResult<IEnumerable<SampleNote>>(mongoDbSyncContext.Nth == 0 ? SampleNotes.All : []);

    public Task<SampleNote?> GetFirstAsync(Guid id, CancellationToken cancellationToken) => Task.FromResult(SampleNotes.Get(id));

    public Task<DateTime?> GetSyncTimeAsync(CancellationToken cancellationToken) => Task.FromResult<DateTime?>(DateTime.UtcNow);

    public Task<bool> GetIsFullSyncAsync(CancellationToken cancellationToken) => Task.FromResult(true);

    public Task MarkAsCompletedAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}

/// <summary>
/// Logs each change the watcher reads from the watched collections.
/// </summary>
public class SampleChangeConsumer(Serilog.ILogger logger) : IMongoDbChangeConsumerService
{
    public int MaxConsumerTasks => 1;

    public void StartConsumer(ChannelReader<IMongoDbChangeObject> channelReader, CancellationToken cancellationToken)
    {
    }

    public Task Handle(IMongoDbChangeObject mongoDBChangeObject, CancellationToken cancellationToken)
    {
        logger.Information("MongoDB change {OperationType} in {CollectionName}", mongoDBChangeObject.OperationType, mongoDBChangeObject.CollectionName);
        return Task.CompletedTask;
    }
}
