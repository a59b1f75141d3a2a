/*
 * Runs MongoDB migrations once per process and publishes progress through a shared static status
 * that other code polls. WaitForMigrations lets one caller at a time through a static semaphore.
 * It creates the database and its "_migrations" collection if absent, then starts
 * DoMigrationsAsync and blocks until the status leaves Starting. DoMigrationsAsync finds migration
 * classes by reflection, runs the blocking ones, calls the model registrar and sets Started. It
 * then finishes the async ones in the background and runs the syncer before setting
 * CompletelyFinished. WaitFullAsync waits for that final state, and Reset puts the status back to
 * its initial value so the sequence can run again.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

public class MongoDbMigrationService
{
    /// <summary>
    /// Static, so every instance shares one gate; a second caller waits here, then finds the status
    /// is no longer Starting and returns.
    /// </summary>
    private static readonly SemaphoreSlim _semaphore = new(1, 1);
    /// <summary>
    /// Held as a long so Interlocked can read and swap it atomically; it stores
    /// MongoDbMigrationStatus values, and 0 is both the start value and what Reset restores.
    /// </summary>
    private static long _migrationStatus = 0;
    /// <summary>
    /// Static flag set once the database is found or created, so later WaitForMigrations calls skip
    /// listing databases.
    /// </summary>
    private static volatile bool _hasDatabaseCreation = false;

    /// <summary>
    /// Factory called on each use, so every call site gets its client from it.
    /// </summary>
    private readonly Func<IMongoClient> _mongoClient;
    private readonly ILogger _logger;
    private readonly IEnvironmentService _environmentService;
    private readonly IMongoDbSettings _mongoDBSettings;
    private readonly IServiceProvider _serviceProvider;
    private readonly MongoDbModelRegister _mongoDbModelRegister;

    internal MongoDbMigrationService(Func<IMongoClient> mongoClient, ILogger logger, IEnvironmentService environmentService, IMongoDbSettings mongoDBSettings, MongoDbModelRegister mongoDbModelRegister, IServiceProvider serviceProvider)
    {
        _mongoClient = mongoClient;
        _logger = logger;
        _environmentService = environmentService;
        _mongoDBSettings = mongoDBSettings;
        _serviceProvider = serviceProvider;
        _mongoDbModelRegister = mongoDbModelRegister;
    }

    /// <summary>
    /// Interlocked.Read keeps the 64-bit read atomic even on 32-bit platforms.
    /// </summary>
    public static MongoDbMigrationStatus MigraitonStatus => (MongoDbMigrationStatus)Interlocked.Read(ref _migrationStatus);

    public MongoDbMigrationManager GetNewMigrationManager()
    {
        // Each call builds a fresh manager over the database named by the environment service from
        // the settings; RunMigrationsAsync takes a new one per migration.
        return new MongoDbMigrationManager(_mongoClient().GetDatabase(_environmentService.GetDatabaseName(_mongoDBSettings)));
    }

    internal static void Reset()
    {
        // Sleeps 100 ms, then returns at once if the status is Starting, since no run is in
        // progress to wait for.
        Thread.Sleep(100);
        if (Interlocked.Read(ref _migrationStatus) == (long)MongoDbMigrationStatus.Starting)
        {
            return;
        }

        // Polls every 10 ms for CompletelyFinished; the source cancels after 60000 ms, so
        // ThrowIfCancellationRequested throws OperationCanceledException after about a minute and
        // the status is left unchanged.
        using var reset = new CancellationTokenSource(60000);
        while (Interlocked.Read(ref _migrationStatus) != (long)MongoDbMigrationStatus.CompletelyFinished)
        {
            Thread.Sleep(10);
            reset.Token.ThrowIfCancellationRequested();
        }

        // start again
        Interlocked.Exchange(ref _migrationStatus, 0);
    }

    internal async Task WaitFullAsync(CancellationToken cancellationToken)
    {
        var nth = 0;
        while (MigraitonStatus != MongoDbMigrationStatus.CompletelyFinished)
        {
            // The delay grows by 1 ms per poll and caps at 100: 0, 1, 2 … 100, then stays at 100;
            // a cancelled token makes Task.Delay throw.
            await Task.Delay(Math.Min(nth++, 100), cancellationToken);
        }
    }

    internal void WaitForMigrations(CancellationToken cancellationToken)
    {
        _semaphore.Wait(cancellationToken);
        _logger.Information("Acquired mongodb semaphore.");

        try
        {
            // Any status other than Starting means an earlier caller already started or ran the
            // migrations.
            if (MigraitonStatus != MongoDbMigrationStatus.Starting)
            {
                _logger.Information("Skipping mongodb migration already ran.");
                return;
            }

            _logger.Information("Running mongodb migration.");

            // create database here since orm does not do it automatically
            if (!_hasDatabaseCreation)
            {
                // Blocks on the async call because this method is synchronous; true means the
                // database was created, false that it already existed.
                if (CreateDatabaseIfNotExistsAsync(default).GetAwaiter().GetResult())
                {
                    _logger.Information("Created mongodb database.");

                }
                else
                {
                    _logger.Information("Connected mongodb database.");
                }
            }

            // Started without awaiting; the loop below ends once DoMigrationsAsync has finished
            // the blocking migrations and model registration (Started) or failed
            // (CompletelyFinished), while async migrations keep running.
            DoMigrationsAsync(default);
            while (MigraitonStatus == MongoDbMigrationStatus.Starting)
            {
                // The token only ends this wait; DoMigrationsAsync was given default.
                cancellationToken.ThrowIfCancellationRequested();
                Thread.Sleep(10);
            }
        }
        finally
        {
            _semaphore.Release();
            _logger.Information("Released mongodb semaphore.");
        }
    }

    internal async Task RunSyncerAsync(CancellationToken cancellationToken)
    {
        try
        {
            if (_serviceProvider == null)
            {
                _logger.Warning("No service provider found in MongoDbMigrationService");
                return;
            }

            // A new scope, so scoped services resolved for the syncer are disposed when it
            // returns.
            using var scope = _serviceProvider.CreateScope();
            var syncer = scope.ServiceProvider.GetService<IMongoDbSyncer>();
            if (syncer == null)
            {
                _logger.Warning("No IMongoDbSyncer found in MongoDbMigrationService");
                return;
            }

            // Any failure here is logged below and not rethrown, so the continuation that calls
            // this still sets the final status.
            await syncer.SynchronizeAllAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error running RunSyncerAsync");
        }
    }

    internal async Task<bool> CreateDatabaseIfNotExistsAsync(CancellationToken cancellationToken)
    {
        var databaseName = _environmentService.GetDatabaseName(_mongoDBSettings);
        // Lists every database name on the server and matches the configured name
        // case-insensitively.
        var databases = await (await _mongoClient().ListDatabaseNamesAsync(cancellationToken)).ToListAsync(cancellationToken);
        if (databases.Any(i => string.Equals(i, databaseName, StringComparison.OrdinalIgnoreCase)))
        {
            _hasDatabaseCreation = true;
            return false;
        }

        // MongoDB creates a database lazily, so it comes into existence only when the collection
        // below is created.
        var db = _mongoClient().GetDatabase(databaseName);

        // create migration collection if they don't exist 
        // the assumption is if not found the database is not found also
        BsonClassMap.RegisterClassMap<MongoDbMigrationData>(map =>
        {
            map.AutoMap();

            // Every MongoDbMigrationData document carries the class name as its discriminator, and
            // Id is mapped as the document id.
            map.SetDiscriminatorIsRequired(true);
            map.SetDiscriminator(typeof(MongoDbMigrationData).Name);
            map.SetIdMember(map.GetMemberMap(nameof(MongoDbMigrationData.Id)));
        });
        await db.CreateCollectionAsync("_migrations", null, default);

        // create migration migration indexes in migration collection
        var migrationIndex = new CreateIndexModel<MongoDbMigrationData>(
                              Builders<MongoDbMigrationData>.IndexKeys.Ascending(i => i.Name),
                              new CreateIndexOptions { Unique = true });

        await db.GetCollection<MongoDbMigrationData>("_migrations").Indexes.CreateOneAsync(migrationIndex, null, default);
        _hasDatabaseCreation = true;
        return true;
    }

    private async Task DoMigrationsAsync(CancellationToken cancellationToken)
    {
        if (MigraitonStatus != MongoDbMigrationStatus.Starting)
        {
            return;
        }

        try
        {
            var runAsync = new List<MongoDbMigration>();
            var runBlocking = new List<MongoDbMigration>();
            foreach (var migration in GetMongoDbMigrations())
            {
                // Names compare ordinally and case-sensitively; the first class found with a name
                // is kept and later ones are logged and dropped.
                if (runAsync.Concat(runBlocking).Any(i => string.Equals(i.Name, migration.Name)))
                {
                    _logger.Warning("Skipping migration {MigrationName} duplicate", migration.Name);
                    continue;
                }

                if (migration.RunAsync)
                {
                    runAsync.Add(migration);
                }
                else
                {
                    runBlocking.Add(migration);
                }
            }

            // lets do the blocking migrations first so there can be no issues with cache model registration or updates
            await RunMigrationsAsync(runBlocking, cancellationToken);
            _logger.Information("Finished {MigrationCount} Blocking Migrations", runBlocking.Count);

            // now call any registered mongo db model registers before we let the server run its db operations
            await _mongoDbModelRegister.CallModelRegistrarAsync(default);
            _logger.Information("Registered {MigrationCount} MongoDb Models", _mongoDbModelRegister.Views.Count + _mongoDbModelRegister.Collections.Count);

            // atomically set migration status to started so migrations now can be run
            // this allows the server to run before all the async migrations are completed aoviding a boot delay
            Interlocked.Exchange(ref _migrationStatus, (long)MongoDbMigrationStatus.Started);
            // The async list runs in a continuation that is not awaited; after it the syncer runs
            // and the status becomes CompletelyFinished, which WaitFullAsync and Reset wait for.
            _ = RunMigrationsAsync(runAsync, cancellationToken).ContinueWith(async m =>
            {
                await m;
                // after all migrations ran we need to ensure and dangling documents are synced
                await RunSyncerAsync(default).ConfigureAwait(false);

                // mark migrations as done running
                Interlocked.Exchange(ref _migrationStatus, (long)MongoDbMigrationStatus.CompletelyFinished);
                _logger.Information("Finished {MigrationCount} Async Migrations", runAsync.Count);
            });
        }
        catch (Exception ex)
        {
            // allow app to boot after migrations threw an exception
            Interlocked.Exchange(ref _migrationStatus, (long)MongoDbMigrationStatus.CompletelyFinished);

            _logger.Fatal(ex, "Mongo db migration task failed");
        }
    }

    private async Task RunMigrationsAsync(IEnumerable<MongoDbMigration> mongoDbMigrations, CancellationToken cancellationToken)
    {
        // sort order
        var stopwatch = Stopwatch.StartNew();
        // Ascending by Position.Position; OrderBy is stable, so equal positions keep discovery
        // order.
        foreach (var migration in mongoDbMigrations.OrderBy(i => i.Position.Position))
        {
            try
            {
                var migrationManager = GetNewMigrationManager();
                var migrationData = await migrationManager.GetMigrationDataAsync(migration.Name, cancellationToken);

                // A migration marked IsSingle is skipped once any run has been recorded; others
                // run on every pass.
                if (migrationData.LastRunTime.HasValue && migration.IsSingle)
                {
                    _logger.Information("Skipping Migration {MigrationName}", migration.Name);
                    continue;
                }

                _logger.Information("Starting Migration {MigrationName}", migration.Name);
                stopwatch.Restart();

                await migration.ExecuteAsync(migrationManager, migrationData, cancellationToken);

                // Reached only after a successful run; a record with TimesRan 2 becomes 3, with
                // LastRunTime the current UTC time and Elapsed this migration's duration.
                migrationData.TimesRan++;
                migrationData.LastRunTime = DateTime.UtcNow;
                migrationData.Elapsed = stopwatch.Elapsed;
                await migrationManager.UpdateMigrationAsync(migrationData, cancellationToken);

                _logger.Information("Finished Migration {MigrationName} {TimeTaken}", migration.Name, stopwatch.Elapsed);
            }
            catch (Exception ex)
            {
                // The failure is logged and the loop goes on to the next migration; this path does
                // not update the tracking data.
                _logger.Error(ex, "Failed Migration {MigrationName} {TimeTaken}", migration.Name, stopwatch.Elapsed);
            }
        }
    }

    private IEnumerable<MongoDbMigration> GetMongoDbMigrations()
    {
        // Scans every loaded assembly; one that throws ReflectionTypeLoadException contributes no
        // types instead of stopping the scan.
        var types = AppDomain.CurrentDomain.GetAssemblies()
                             .SelectMany(assembly =>
                                         {
                                             try
                                             {
                                                 return assembly.GetTypes();
                                             }
                                             catch (ReflectionTypeLoadException)
                                             {
                                                 // ignore errors that can happen with some assemblies
                                                 return Enumerable.Empty<Type>();
                                             }
                                         })
                             .Where(type => typeof(MongoDbMigration).IsAssignableFrom(type) && !type.IsAbstract && type.IsClass);

        foreach (var type in types)
        {
            // Activator.CreateInstance needs a public parameterless constructor; the sequence is
            // lazy, so instances are created as DoMigrationsAsync enumerates it.
            yield return Activator.CreateInstance(type) as MongoDbMigration;
        }
    }
}
