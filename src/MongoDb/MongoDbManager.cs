/*
 * Hands out MongoDB connections, each wrapping a database handle and a new client session, all
 * built on one client per manager that is created only when first needed. The constructor creates
 * the model register and the migration service and gives them GetMongoClient as a delegate, so
 * they reach the same client without it being built up front. Opening a connection first waits on
 * migrations when their static status is Starting. It then resolves the database name through the
 * environment service and starts a session. Disposing releases the client, and a flag makes later
 * disposal calls do nothing.
 */
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Telemetry;
using Microsoft.Extensions.Options;
using MongoDB.Driver;
using MongoDB.Driver.Core.Extensions.DiagnosticSources;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MongoDb
{

    public class MongoDbManager : IMongoDbManager
    {
        /// <summary>
        /// Built once in the constructor and passed to the migration service and to every
        /// connection this manager opens.
        /// </summary>
        MongoDbModelRegister _mongoDbModelRegister;
        private readonly ILogger _logger;
        private readonly IMongoDbSettings _mongoDBSettings;
        private readonly IEnvironmentService _environmentService;
        private readonly MongoDbMigrationService _mongoDbMigrationService;
        private readonly IMetricsManager _metricsManager;
        private bool _disposedValue;
        /// <summary>
        /// Left null until the first GetMongoClient call, and set back to null when the manager is
        /// disposed.
        /// </summary>
        private MongoClient _mongoClient;

        public MongoDbManager(IMongoDbSettings mongoDBSettings, IEnvironmentService environmentService, ILogger logger,
            IMongoDbModels mongoDbModels,
            IServiceProvider serviceProvider, IMetricsManager metricsManager)
        {
            _mongoDBSettings = mongoDBSettings;
            _environmentService = environmentService;
            _logger = logger;
            // Passing the method group instead of a client means no client is built until the
            // register or migration service first calls it.
            _mongoDbModelRegister = new MongoDbModelRegister(GetMongoClient, _environmentService, _mongoDBSettings, mongoDbModels, _logger);
            _mongoDbMigrationService = new MongoDbMigrationService(GetMongoClient, _logger, _environmentService, _mongoDBSettings, _mongoDbModelRegister, serviceProvider);
            _metricsManager = metricsManager;
        }

        /// <summary>
        /// Supports options binding: it unwraps Value and hands everything to the main constructor.
        /// </summary>
        public MongoDbManager(IOptions<MongoDbSettings> mongoDBSettings, IEnvironmentService environmentService, ILogger logger,
            IMongoDbModels mongoDbModels,
            IServiceProvider serviceProvider, IMetricsManager metricsManager) : this(mongoDBSettings.Value, environmentService, logger, mongoDbModels, serviceProvider, metricsManager)
        {

        }

        ~MongoDbManager()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public IMongoDbModelRegister GetModelRegister()
        {
            return _mongoDbModelRegister;
        }
        public MongoDbMigrationService GetMigrationService()
        {
            return _mongoDbMigrationService;
        }

        public async Task<IMongoDbConnection> OpenConnectionAsync(CancellationToken cancellationToken)
        {
            // Only a Starting status triggers the wait; any other status, including one in
            // progress, lets the session open straight away. The status is static, so it is shared
            // by every manager in the process.
            if (MongoDbMigrationService.MigraitonStatus == MongoDbMigrationStatus.Starting)
            {
                _logger.Information("MongoDB waiting for migrations");
                _mongoDbMigrationService.WaitForMigrations(cancellationToken);
            }
            var client = GetMongoClient();
            var database = client.GetDatabase(_environmentService.GetDatabaseName(_mongoDBSettings));
            // Every connection gets its own session; null options leave the driver's default
            // session settings in place.
            var session = await client.StartSessionAsync(null, cancellationToken);
            return new MongoDbConnection(database, _environmentService, session, _mongoDbModelRegister, _metricsManager, _logger);
        }

        public IMongoDbConnection OpenConnection()
        {
            if (MongoDbMigrationService.MigraitonStatus == MongoDbMigrationStatus.Starting)
            {
                _logger.Information("MongoDB waiting for migrations");
                // The synchronous path has no token to pass on, so the wait cannot be cancelled
                // here.
                _mongoDbMigrationService.WaitForMigrations(CancellationToken.None);
            }
            var client = GetMongoClient();
            var database = client.GetDatabase(_environmentService.GetDatabaseName(_mongoDBSettings));
            var session = client.StartSession();
            return new MongoDbConnection(database, _environmentService, session, _mongoDbModelRegister, _metricsManager, _logger);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Because the client was already released, finalization is suppressed so
            // ~MongoDbManager does not run cleanup again.
            GC.SuppressFinalize(this);
        }

        public IMongoClient GetMongoClient()
        {
            if (_mongoClient == null)
            {
                // A malformed connection string fails here, on the first client request, not when
                // the manager is constructed.
                var settings = MongoClientSettings.FromConnectionString(_mongoDBSettings.ConnectionString);
                if (WildcatTelemetry.MongoDbInstrumentationEnabled)
                {
                    // CommandText captures the rendered filter/update BSON, which includes
                    // our ShardId and user/business IDs as key values. Never emit it with
                    // MongoDB spans — the span name and db.operation are sufficient for
                    // latency diagnosis.
                    var instrumentationOptions = new InstrumentationOptions { CaptureCommandText = false };
                    // The configurator runs when the client builds its cluster, so the subscriber
                    // sees the driver's command events and turns them into activities.
                    settings.ClusterConfigurator = cluster =>
                        cluster.Subscribe(new DiagnosticsActivityEventSubscriber(instrumentationOptions));
                }
                if (_mongoClient == null)
                    _mongoClient = new MongoClient(settings);
                _logger.Information("Mongo connection string: {ConnectionString}", settings.ToString());
            }

            return _mongoClient;
        }

        public Task WaitForMigrationsAsync(CancellationToken cancellationToken)
        {
            // Calls the migration service's WaitFullAsync whatever the current migration status
            // is, unlike the conditional wait in the Open methods.
            return _mongoDbMigrationService.WaitFullAsync(cancellationToken);
        }

        // 'Dispose(bool disposing)' method implementation.
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless; the client is disposed only on the
            // first call.
            if (!_disposedValue)
            {
                _mongoClient?.Dispose();
                _mongoClient = null;
                _disposedValue = true;
            }
        }
    }

}
