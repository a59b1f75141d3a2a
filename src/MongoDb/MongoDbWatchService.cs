/*
 * Watches MongoDB change streams for each configured collection and passes every change through
 * one bounded in-memory channel to consumer tasks. On start it blocks until the environment's
 * database exists. It then hands the channel reader to the consumer service and launches
 * MaxConsumerTasks reading loops that pass each change to Handle. It also launches one listener
 * per watched collection that writes wrapped change documents into the channel. All loops share
 * one cancellation token source, which StopAsync cancels.
 */
#nullable disable

using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using MongoDB.Driver;
using Serilog;
using MongoDbExtensions = Weltetor.Wildcat.Shared.MongoDb.Extensions.MongoDbExtensions;

namespace Weltetor.Wildcat.Shared.MongoDb;

public class MongoDbWatchService(
    ILogger logger,
    IMongoDbSettings mongoDBSettings,
    IEnvironmentService environmentService,
    IMongoClient mongoClient,
    IMongoDbChangeConsumerService mongoDBChangeConsumerService) : IHostedService, IDisposable
{
    /// <summary>
    /// Shared by every listener and consumer loop; StopAsync cancels it and Dispose releases it.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly List<Task> _listeners = [];
    private readonly List<Task> _consumers = [];
    private readonly IMongoDbChangeConsumerService _mongoDBChangeConsumerService = mongoDBChangeConsumerService;
    private readonly IMongoDbSettings _mongoDBSettings = mongoDBSettings;
    private readonly IMongoClient _mongoClient = mongoClient;
    private readonly IEnvironmentService _environmentService = environmentService;
    private readonly ILogger _logger = logger;
    /// <summary>
    /// Capacity is the larger of the configured capacity and the consumer count, which is taken as
    /// at least 1: a setting of 0 with 4 consumer tasks gives 4, and 100 with 4 gives 100. When the
    /// channel is full, listeners wait in WriteAsync, so slow consumers throttle reading of the
    /// change streams.
    /// </summary>
    private readonly System.Threading.Channels.Channel<IMongoDbChangeObject> _channel = System.Threading.Channels.Channel.CreateBounded<IMongoDbChangeObject>(new System.Threading.Channels.BoundedChannelOptions(Math.Max(mongoDBSettings.WatcherBoundedChannelMaxCapacity, Math.Max(mongoDBChangeConsumerService.MaxConsumerTasks, 1)))
    {
        SingleWriter = false,
        SingleReader = false,
        FullMode = System.Threading.Channels.BoundedChannelFullMode.Wait
    });

    public MongoDbWatchService(ILogger logger, IOptions<MongoDbSettings> mongoDBSettings, IEnvironmentService environmentService, IMongoClient mongoClient, IMongoDbChangeConsumerService mongoDBChangeConsumerService)
        : this(logger, mongoDBSettings.Value, environmentService, mongoClient, mongoDBChangeConsumerService)
    {
    }

    ~MongoDbWatchService()
    {
        this.Dispose(false);
    }

    /// <summary>
    /// True while at least one listener task is unfinished; consumer tasks are not counted, so it
    /// stays false before start or when no collections are watched.
    /// </summary>
    public bool IsRunning => this._listeners.Any(i => !i.IsCompleted);
    public System.Threading.Channels.ChannelReader<IMongoDbChangeObject> ChannelReader => this._channel.Reader;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Uses the service's own token rather than the host's start token, so the loops outlive
        // StartAsync and end through StopAsync.
        this.Initialize(this._cancellationTokenSource.Token);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        this._cancellationTokenSource.Cancel();
        return Task.CompletedTask;
    }

    private void Initialize(CancellationToken cancellationToken)
    {
        // The database is resolved before the collection check, so even with nothing to watch,
        // start waits until the database exists.
        var mongoDatabase = this.GetMongoDatabase(this._mongoClient, cancellationToken);

        // With no watched collections nothing is started and IsRunning stays false.
        if (!this._mongoDBSettings.GetWatchCollections().Any())
        {
            this._logger.Warning("MongoDbWatchService disabled: WatchCollections empty.");
            return;
        }

        this._mongoDBChangeConsumerService.StartConsumer(this.ChannelReader, cancellationToken);

        // The local reading loops share the reader already given to the consumer service; a
        // MaxConsumerTasks of 0 starts none.
        for (var i = 0; i < this._mongoDBChangeConsumerService.MaxConsumerTasks; i++)
            this._consumers.Add(this.RunConsumerAsync(this.ChannelReader, cancellationToken));

        foreach (var collectionName in this._mongoDBSettings.GetWatchCollections())
            this._listeners.Add(this.ListenToChangesAsync(this._channel.Writer, mongoDatabase, collectionName, cancellationToken));

        _logger.Information("MongoDbWatchService started {NumConsumers} consumers {NumListeners} listners", this._consumers.Count, this._listeners.Count);
    }

    private IMongoDatabase GetMongoDatabase(IMongoClient mongoClient, CancellationToken cancellationToken)
    {
        // Polls the server's database names once a second until the name from GetDatabaseName
        // appears, blocking the calling thread; the token reaches only the driver calls, not the
        // sleep.
        while (!mongoClient.ListDatabaseNames(cancellationToken).ToList(cancellationToken).Any(i => i == MongoDbExtensions.GetDatabaseName(this._environmentService, this._mongoDBSettings)))
        {
            this._logger.Warning("MongoDB database {DatabaseName} not found, stalling", this._environmentService.EnvironmentName);
            Thread.Sleep(1000);
        }

        return mongoClient.GetDatabase(MongoDbExtensions.GetDatabaseName(this._environmentService, this._mongoDBSettings));
    }

    /// <summary>
    /// Errors from reading or Handle are logged and the loop goes on with the next change. A
    /// cancellation exception ends the loop only when this service's token is cancelled; otherwise
    /// it is logged and reading resumes.
    /// </summary>
    private async Task RunConsumerAsync(System.Threading.Channels.ChannelReader<IMongoDbChangeObject> channelReader, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var mongoDBChange = await channelReader.ReadAsync(cancellationToken).ConfigureAwait(false);

                if (mongoDBChange != null)
                    await this._mongoDBChangeConsumerService.Handle(mongoDBChange, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                this._logger.Error(ex, "Error consuming");
            }
            catch (Exception canceledEx)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;
                this._logger.Warning(canceledEx, "Canceled consuming");
            }
        }
    }

    /// <summary>
    /// Keeps one change stream open for the collection and reopens it after an error or when the
    /// stream ends. Each change is awaited into the channel, so a full channel pauses this stream.
    /// </summary>
    private async Task ListenToChangesAsync(System.Threading.Channels.ChannelWriter<IMongoDbChangeObject> channelWriter, IMongoDatabase database, string collectionName,
        CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var collection = database.GetCollection<System.Text.Json.Nodes.JsonNode>(collectionName);

                using var changeStream = collection.Watch(cancellationToken: cancellationToken);

                _logger.Information("Started listening to {CollectionName}", collectionName);

                while (await changeStream.MoveNextAsync(cancellationToken).ConfigureAwait(false))
                foreach (var change in changeStream.Current)
                    await channelWriter.WriteAsync(new MongoDbChangeObject(change), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                this._logger.Error(ex, "Error listening to {CollectionName}", collectionName);
            }
            catch (Exception canceledEx)
            {
                if (cancellationToken.IsCancellationRequested)
                    break;
                this._logger.Warning(canceledEx, "Canceled listening to {CollectionName}", collectionName);
            }
        }
        
        _logger.Information("Stopped listening to {CollectionName}", collectionName);
        
        // The writer is shared, so the first listener to stop completes the channel for every
        // reader; later TryComplete calls return false and do nothing.
        channelWriter.TryComplete();
    }
    
    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private bool _disposedValue;
    /// <summary>
    /// Both the Dispose and finalizer paths only dispose the token source; the flag makes repeated
    /// calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this._disposedValue)
        {
            this._cancellationTokenSource.Dispose();
            this._disposedValue = true;
        }
    }
}
