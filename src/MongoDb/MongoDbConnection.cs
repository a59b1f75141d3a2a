using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.Services;
using MongoDB.Driver;
using Serilog;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
///     Provides a mongo DB database connection.
/// </summary>
public class MongoDbConnection : IMongoDbConnection
{
    private readonly IMongoDatabase _mongoDatabase;
    private readonly MongoDbModelRegister _mongoDbModelRegister;
    private readonly IEnvironmentService _environmentService;
    private readonly IClientSessionHandle _clientSessionHandle;
    private readonly IMetricsManager _metricsManager;
    private readonly ILogger _logger;

    private bool _disposedValue;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MongoDbConnection"/> class.
    /// </summary>
    /// <param name="mongoDatabase">The Mongo database interface.</param>
    /// <param name="environmentService">The environment database interface.</param>
    /// <param name="logger">The error logging.</param>
    internal MongoDbConnection(
        IMongoDatabase mongoDatabase,
        IEnvironmentService environmentService,
        IClientSessionHandle session,
        MongoDbModelRegister mongoDbModelRegister,
        IMetricsManager metricsManager,
        ILogger logger)
    {
        _environmentService = environmentService;
        _clientSessionHandle = session;
        _mongoDatabase = mongoDatabase;
        _mongoDbModelRegister = mongoDbModelRegister;
        _metricsManager = metricsManager;
        _logger = logger;
    }

    /// <summary>
    ///     Gets the mongo database interface.
    /// </summary>
    public IMongoDatabase Database => _mongoDatabase;

    /// <summary>
    ///     Gets a value indicating whether this instance is disposed.
    /// </summary>
    internal bool IsDisposed => _disposedValue;

    /// <summary>
    ///     Frees all resources managed by this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Gets a registered collection.
    /// </summary>
    /// <typeparam name="T">The type that implements IArchiveModel.</typeparam>
    /// <returns>The MongoDBCollection.</returns>
    /// <exception cref="System.ApplicationException">Thrown when the collection is not registered.</exception>
    public async Task<IMongoDbCollection<T>> GetCollectionAsync<T>(CancellationToken cancellationToken)
        where T : IArchiveModel
    {
        // The register is keyed by the type's GUID, so a type must be registered before any
        // collection can be handed out; an unregistered type always throws here.
        if (!_mongoDbModelRegister.Collections.TryGetValue(typeof(T).GetTypeGuid(), out MongoDbTypeRegistration mongoDbTypeRegistration))
        {
            throw new ApplicationException($"{typeof(T).Name} is not registered. Run IMongoDBManager.RegisterLibraryModelAsync<>.");
        }

        // The cached Exists flag short-circuits the round trip; only a collection not yet seen to
        // exist is looked up in the database, and a successful lookup sets the flag for later
        // calls.
        if (!mongoDbTypeRegistration.Exists && !await CheckExistsAsync(mongoDbTypeRegistration, cancellationToken))
        {
            throw new ApplicationException($"{mongoDbTypeRegistration.CollectionName} does not exist");
        }

        // Every collection shares this connection's session, so its writes join whatever
        // transaction the session has open.
        return new MongoDbCollection<T>(_logger, _environmentService, Database.GetCollection<T>(mongoDbTypeRegistration.CollectionName), mongoDbTypeRegistration, _clientSessionHandle, _metricsManager);
    }

    /// <summary>
    ///     Gets a registered collection.
    /// </summary>
    /// <typeparam name="T">The type that implements IArchiveModel.</typeparam>
    /// <returns>The MongoDBCollection.</returns>
    /// <exception cref="System.ApplicationException">Thrown when the collection is not registered.</exception>
    public IMongoDbCollection<T> GetCollection<T>()
        where T : IArchiveModel
    {
        if (!_mongoDbModelRegister.Collections.TryGetValue(typeof(T).GetTypeGuid(), out MongoDbTypeRegistration mongoDbTypeRegistration))
        {
            throw new ApplicationException($"{typeof(T).Name} is not registered. Run IMongoDBManager.RegisterLibraryModelAsync<>.");
        }

        // Unlike the async form, this never queries the database: it relies on the Exists flag
        // already set by an earlier check, so it throws for a collection that exists but has not
        // yet been checked.
        if (!mongoDbTypeRegistration.Exists)
        {
            throw new ApplicationException($"{mongoDbTypeRegistration.CollectionName} does not exist");
        }

        return new MongoDbCollection<T>(_logger, _environmentService, Database.GetCollection<T>(mongoDbTypeRegistration.CollectionName), mongoDbTypeRegistration, _clientSessionHandle, _metricsManager);
    }

    /// <summary>
    ///     Gets the JSON interface for collection name.
    /// </summary>
    /// <param name="collectionName">The collection name.</param>
    /// <returns>The collection JSON interface used for execute a query json.</returns>
    public IMongoDbJson GetJson(string collectionName)
        => new MongoDbJson(Database.GetCollection<Dictionary<string, object>>(collectionName));

    /// <summary>
    ///     Gets a view.
    /// </summary>
    /// <typeparam name="T">The model type of view.</typeparam>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A mongo DB view.</returns>
    /// <exception cref="System.ApplicationException">Thrown when the collection is not registered.</exception>
    public async Task<IMongoDBView<T>> GetViewAsync<T>(CancellationToken cancellationToken)
        where T : IDto
    {
        // A type registered only as a collection may also be read as a view; the registration is
        // copied into Views so later lookups find it directly.
        if (!_mongoDbModelRegister.Views.TryGetValue(typeof(T).GetTypeGuid(), out MongoDbTypeRegistration mongoDbTypeRegistration))
        {
            if (_mongoDbModelRegister.Collections.TryGetValue(typeof(T).GetTypeGuid(), out mongoDbTypeRegistration))
            {
                _mongoDbModelRegister.Views.TryAdd(typeof(T).GetTypeGuid(), mongoDbTypeRegistration);
            }
            else
            {
                throw new ApplicationException($"{typeof(T).Name} is not registered. Run IMongoDBManager.RegisterViewModelAsync<>.");
            }
        }

        // A missing view is only logged, not thrown, and the flag is still set so the lookup and
        // the error are not repeated on later calls.
        if (!mongoDbTypeRegistration.Exists && !await CheckExistsAsync(mongoDbTypeRegistration, cancellationToken))
        {
            mongoDbTypeRegistration.SetExists();
            _logger.Error("{CollectionName} does not exist", mongoDbTypeRegistration.CollectionName);
        }

        return new MongoDBView<T>(Database.GetCollection<T>(mongoDbTypeRegistration.CollectionName), mongoDbTypeRegistration, _metricsManager);
    }

    /// <summary>
    ///     Gets a view.
    /// </summary>
    /// <typeparam name="T">The model type of view.</typeparam>
    /// <returns>A mongo DB view.</returns>
    /// <exception cref="System.ApplicationException">Thrown when the collection is not registered.</exception>
    public IMongoDBView<T> GetView<T>()
        where T : IDto
    {
        // No existence check is done here, so a view over a missing collection is still returned.
        if (!_mongoDbModelRegister.Views.TryGetValue(typeof(T).GetTypeGuid(), out MongoDbTypeRegistration mongoDbTypeRegistration))
        {
            if (_mongoDbModelRegister.Collections.TryGetValue(typeof(T).GetTypeGuid(), out mongoDbTypeRegistration))
            {
                _mongoDbModelRegister.Views.TryAdd(typeof(T).GetTypeGuid(), mongoDbTypeRegistration);
            }
            else
            {
                throw new ApplicationException($"{typeof(T).Name} is not registered. Run IMongoDBManager.RegisterViewModelAsync<>.");
            }
        }

        return new MongoDBView<T>(Database.GetCollection<T>(mongoDbTypeRegistration.CollectionName), mongoDbTypeRegistration, _metricsManager);
    }

    /// <summary>
    ///     Starts a transaction using default transaction options.
    /// </summary>
    /// <returns>A value indicating whether the transactiona begun.</returns>
    public bool StartTransaction()
    {
        // Returns false when a transaction is already open, so only the caller that gets true
        // started it.
        if (!_clientSessionHandle.IsInTransaction)
        {
            // Null passes no options, so the session's default transaction options apply.
            _clientSessionHandle.StartTransaction(null);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when no transaction is open, so calling it twice is harmless.
    /// </summary>
    public bool AbortTransaction()
    {
        if (_clientSessionHandle.IsInTransaction)
        {
            _clientSessionHandle.AbortTransaction();

            return true;
        }

        return false;
    }

    /// <summary>
    ///     Saves the changes made.
    /// </summary>
    /// <returns>A task.</returns>
    public Task SaveChangesAsync(CancellationToken cancellationToken)
    {
        // Without an open transaction there is nothing to commit; writes made outside a
        // transaction were already applied.
        if (_clientSessionHandle.IsInTransaction)
        {
            return _clientSessionHandle.CommitTransactionAsync(cancellationToken);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    ///     Checks if collection exists.
    /// </summary>
    /// <param name="mongoDbTypeRegistration">The mongo DB type registration.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A task with a value indicating whether the collection exists.</returns>
    protected async Task<bool> CheckExistsAsync(MongoDbTypeRegistration mongoDbTypeRegistration, CancellationToken cancellationToken)
    {
        var filterBuilder = new FilterDefinitionBuilder<MongoDB.Bson.BsonDocument>();

        // Lists collections filtered by exact name and takes at most one; a null first result
        // means no collection of that name exists.
        if (await (await Database.ListCollectionsAsync(new ListCollectionsOptions { Filter = filterBuilder.Eq("name", mongoDbTypeRegistration.CollectionName) }, cancellationToken)).FirstOrDefaultAsync(cancellationToken) == null)
        {
            return false;
        }

        // Only a positive result is cached; a missing collection is looked up again on each call
        // so it is found once created.
        mongoDbTypeRegistration.SetExists();

        return true;
    }

    /// <summary>
    /// Frees managed resources implemented by the class.
    /// </summary>
    /// <param name="disposing">Whether Dispose has been called.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            // An open transaction is aborted before the session is released, so uncommitted writes
            // are discarded on dispose.
            if (_clientSessionHandle.IsInTransaction)
            {
                _clientSessionHandle.AbortTransaction();
            }

            _clientSessionHandle.Dispose();

            // Set last so repeated Dispose calls do nothing after the session has been disposed.
            _disposedValue = true;
        }
    }
}
