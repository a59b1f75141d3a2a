/*
 * Runs message queue migrations once at host startup on a background task. The flow reads Kafka
 * settings through the topics service, ensures the two meta topics exist, and builds a topic
 * migration for each distinct configured topic plus a data migration for each concrete
 * IQueueDataMigration type found by reflection. Topic migrations run under one shared lock, and
 * each data migration runs under its own lock. History records are read from and appended to the
 * meta topic, so each migration receives its last recorded metadata. When the run ends, whether it
 * succeeded or failed, the topics service is told the outcome and the scopes of migrations that
 * did not complete are disposed.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Locking;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

/// <summary>
/// Implements IDisposable so the token source that ties StartAsync, StopAsync and the migration run
/// together is cancelled and released.
/// </summary>
public class MessageQueueMigrationHostedService : IHostedService, IDisposable
{
    /// <summary>
    /// History topic: GetMetadata reads partition 0 from its beginning, and AddToMigrationHistory
    /// appends to it. EnsureMetaTopicsAsync creates it with a single partition, so partition 0
    /// holds every record.
    /// </summary>
    public string MetaTopic => "meta_migrations";
    /// <summary>
    /// Receives the message posted after the topic migrations that marks this application as ready.
    /// EnsureMetaTopicsAsync creates it with 10 partitions and 1073741824 retention bytes.
    /// </summary>
    public string MetaDataTopic => "data_migration";
    /// <summary>
    /// Per-application name with three uses: the history record name showing this service has run
    /// here, the cache hash set key given to data migrations as their tracker, and the
    /// MigrationName of the ready message.
    /// </summary>
    public string MigrationHistoryPostName => _environmentService.ApplicationName + "_MessageQueueMigrationService";

    /// <summary>
    /// Shared by StartAsync, StopAsync, Dispose and the migration run. It is cancelled on stop, on
    /// dispose and after a run without error, and each of those paths checks
    /// IsCancellationRequested before cancelling.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly IServiceProvider _serviceProvider;
    private readonly IEnvironmentService _environmentService;
    private readonly Serilog.ILogger _logger;
    /// <summary>
    /// Null until StartAsync runs, which is why StopAsync checks it before waiting.
    /// </summary>
    private Task _task;
    private bool _disposedValue;
    public MessageQueueMigrationHostedService(
        IServiceProvider serviceProvider,
        IEnvironmentService environmentService,
        Serilog.ILogger logger)
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _serviceProvider = serviceProvider;
        _environmentService = environmentService;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Starting MessageQueueMigrationHostedService");
        // The host's token is ignored here and the internal token is used instead. The migration
        // method runs synchronously only up to its first incomplete await, after which StartAsync
        // returns while the rest continues on _task.
        _task = DoMigrationsAsync(_cancellationTokenSource.Token);
        await Task.CompletedTask;
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Stopping MessageQueueMigrationHostedService");
        if (!_cancellationTokenSource.IsCancellationRequested)
        {
            _cancellationTokenSource.Cancel();
        }

        if (_task != null)
        {
            try
            {
                // Task.Delay with an infinite timeout completes only when the host's stop token is
                // cancelled. So this waits for the migration task until the host's shutdown
                // deadline, and takes the else branch if that token fires first or was already
                // cancelled.
                var completedTask = await Task.WhenAny(_task, Task.Delay(Timeout.InfiniteTimeSpan, cancellationToken))
                    .ConfigureAwait(false);

                if (completedTask == _task)
                {
                    // Awaiting the completed task rethrows anything that escaped it. Only
                    // TaskCanceledException is caught below.
                    await _task.ConfigureAwait(false);
                }
                else
                {
                    _logger.Warning("StopAsync cancellation requested, abandoning migration shutdown wait.");
                }
            }
            catch (TaskCanceledException)
            {
                _logger.Warning("Task was cancelled");
            }
        }

    }

    /// <summary>
    /// The log line is written on every call, but _disposedValue makes the cancel and dispose steps
    /// run only once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        _logger.Information("Disposing MessageQueueMigrationHostedService");
        if (!_disposedValue)
        {
            _disposedValue = true;

            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }

            _cancellationTokenSource.Dispose();
        }
    }

    private async Task DoMigrationsAsync(CancellationToken cancellationToken)
    {
        // The parameter is replaced with the field's token, so cancellation comes from
        // _cancellationTokenSource whatever the caller passed.
        cancellationToken = _cancellationTokenSource.Token;

        // Pending migrations. DoMigration removes each entry that finishes without error, so at
        // the end the list holds only those that failed, were skipped for a taken lock or were
        // never reached.
        var queueMigrations = new LinkedList<IQueueMigration>();
        var migrationTimmer = Stopwatch.StartNew();
        Exception error = null;

        // This scope lives until the method ends, after the finally block below. That finally
        // block still resolves the cache from it.
        using var scope = _serviceProvider.CreateScope();
        var messageQueueTopicsService = scope.ServiceProvider.GetRequiredService<IMessageQueueTopicsService>();
        var messageQueueFactory = scope.ServiceProvider.GetRequiredService<IMessageQueueFactory>();
        var lockManager = scope.ServiceProvider.GetRequiredService<ILockManager>();
        try
        {

            // Only an enabled KafkaClientSettings lets the run continue. Any other result returns
            // early, but the finally block still runs: settings are marked ready,
            // MigrationsFinishedAsync gets a null error, and the token is cancelled.
            var settings = await messageQueueTopicsService.StartMigrationAsync(cancellationToken);

            if (settings is not KafkaClientSettings kafkaClientSettings || !kafkaClientSettings.GetIsEnabled())
            {
                _logger.Warning("Migrations skipped, kafka is disabled or settings invalid.");
                await messageQueueTopicsService.CriticalMigrationsFinishedAsync(cancellationToken);
                return;
            }

            _logger.Information("Performing Kafka Migrations using: {BootstrapServers} and topic prefix: {TopicPrefix}", String.Join(",", kafkaClientSettings.BootstrapServers), kafkaClientSettings.TopicPrefix);

            // Both meta topics must exist before history is read and before the shared lock is
            // taken.
            await EnsureMetaTopicsAsync(messageQueueFactory, cancellationToken);

            var topics = messageQueueTopicsService.GetTopics();

            foreach (var topic in topics.Distinct())
            {
                // Order is the list count plus one at the time of creation, so distinct topics a,
                // b, c get orders 1, 2, 3. AddFirst reverses their position in the list, but
                // execution sorts by Order, so topics run in GetTopics order.
                var migraion = new TopicMigration(queueMigrations.Count + 1, topic);
                // Each topic migration owns a scope. It is disposed when the migration succeeds,
                // or by the finally block of the run.
                migraion.MigrationScope = _serviceProvider.CreateScope();
                queueMigrations.AddFirst(migraion);
            }

            // Only assemblies already loaded into the AppDomain are scanned. An assembly whose
            // types fail to load contributes nothing instead of aborting the scan.
            var migrations = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException) { return Array.Empty<Type>(); }
                })
                .Where(t => typeof(IQueueDataMigration).IsAssignableFrom(t)
                    && !t.IsInterface
                    && !t.IsAbstract)
                .ToList();


            foreach (var migrationType in migrations)
            {
                var scopedProvider = _serviceProvider.CreateScope();
                try
                {
                    // Each migration type must be registered in DI. If resolving it throws, the
                    // error is logged, its scope is disposed and that migration is left out while
                    // the rest continue.
                    var migration = (IQueueDataMigration)scopedProvider.ServiceProvider.GetRequiredService(migrationType);
                    var cache = scopedProvider.ServiceProvider.GetService<ICacheDatabase>();

                    if (cache != null)
                    {
                        migration.CacheDatabase = cache;
                        migration.MigrationTracker = cache?.GetHashSet(MigrationHistoryPostName, null);
                    }

                    migration.MigrationScope = scopedProvider;

                    queueMigrations.AddFirst(migration);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error creating migration {MigrationType}", migrationType.FullName);
                    scopedProvider.Dispose();
                }
            }

            if (!queueMigrations.Any())
            {
                _logger.Warning("No messagequeue migrations found.");
                await messageQueueTopicsService.CriticalMigrationsFinishedAsync(cancellationToken);
                return;
            }

            // Names must be unique because DoMigration finds its entry with Single by name. A
            // duplicate throws here, the outer catch logs it as an error, and nothing is migrated.
            if (queueMigrations.Count != queueMigrations.Select(i => i.Name).Distinct().Count())
            {
                throw new ArgumentException("One or more queue migrations cannot have the same name property, make sure they are all unique!");
            }


            // Values used when the configuration has no DefaultSettings: version 1.0, 3
            // partitions, -1 retention bytes and 7 days of retention.
            var defaultMessageQueueTopicSettings = new MessageQueueTopicSettings
            {
                TopicVersion = new Version(1, 0),
                Partitions = 3,
                RetationBytes = -1,
                RetentionTime = TimeSpan.FromDays(7),
            };

            if (kafkaClientSettings?.DefaultSettings != null)
            {
                // Partitions are raised to at least 1, so a configured 0 or -2 becomes 1.
                defaultMessageQueueTopicSettings.Partitions = Math.Max(kafkaClientSettings.DefaultSettings.Partitions, 1);
                defaultMessageQueueTopicSettings.RetationBytes = kafkaClientSettings.DefaultSettings.MaxRetensionBytes;
                // Positive milliseconds become a TimeSpan, so 86400000 gives one day. Zero or a
                // negative value becomes TimeSpan.Zero.
                defaultMessageQueueTopicSettings.RetentionTime = kafkaClientSettings.DefaultSettings.RetensionMilliseconds > 0 ? TimeSpan.FromMilliseconds(kafkaClientSettings.DefaultSettings.RetensionMilliseconds) : TimeSpan.Zero;
                // Version is parsed from the configured string. A malformed value throws, and the
                // outer catch reports the run as failed.
                defaultMessageQueueTopicSettings.TopicVersion = new Version(kafkaClientSettings.DefaultSettings.Version);

                // Per-topic overrides are keyed by topic name and nested under the defaults. They
                // are read only when DefaultSettings is present.
                var topicSettings = new List<MessageQueueTopicSettings>();

                if (kafkaClientSettings.TopicSettings is { Count: > 0 })
                {
                    foreach (var topicSetting in kafkaClientSettings.TopicSettings)
                    {
                        topicSettings.Add(new MessageQueueTopicSettings
                        {
                            Name = topicSetting.Key,
                            Partitions = Math.Max(topicSetting.Value.Partitions, 1),
                            RetationBytes = topicSetting.Value.MaxRetensionBytes,
                            RetentionTime = topicSetting.Value.RetensionMilliseconds > 0 ? TimeSpan.FromMilliseconds(topicSetting.Value.RetensionMilliseconds) : TimeSpan.Zero,
                            TopicSettings = null,
                            TopicVersion = new Version(topicSetting.Value.Version),
                        });
                    }
                }

                defaultMessageQueueTopicSettings.TopicSettings = topicSettings;
            }

            // The configured topics plus both meta topics, deduplicated, form the topic list that
            // CachedTopicsAdmin is created with.
            var uniqueTopics = new List<string>(messageQueueTopicsService.GetTopics().Concat([MetaTopic, MetaDataTopic]).Distinct());


            //Ensure topics exists
            using var admin = new CachedTopicsAdmin(messageQueueFactory.CreateNewAdmin(), uniqueTopics, _logger);
            using var consumer = messageQueueFactory.CreateNewConsumer();
            using var producer = messageQueueFactory.CreateNewProducer();
            // Passed to every data migration through DoMigration, alongside the per-migration
            // MessageBox.
            using var messageBox = new MigrationMessageBox(messageQueueFactory, _logger, _serviceProvider.GetService<IOptions<KafkaClientSettings>>());

            // migrationTopic needs to be created before lock

            var lockObject = await lockManager.LockAsync(messageQueueTopicsService.SharedMigrationLockId, cancellationToken);

            try
            {
                if (!lockObject.Successful)
                {
                    throw new LockedException(messageQueueTopicsService.SharedMigrationLockId, typeof(MessageQueueMigrationHostedService));
                }

                // History is read inside the lock, so records written by an instance that held the
                // lock earlier are visible.
                var meta = await GetMetadata(consumer, cancellationToken);

                // Topic migrations run in Order. DoMigration rethrows, so one failure stops the
                // remaining topic migrations and all data migrations.
                foreach (var migration in queueMigrations.Where(i => i is TopicMigration).Select(i => i as TopicMigration).OrderBy(i => i.Order).ToList())
                {
                    await DoMigration(
                            migration,
                            defaultMessageQueueTopicSettings,
                            admin,
                            meta,
                            queueMigrations,
                            messageBox,
                            messageQueueTopicsService,
                            cancellationToken
                        );
                }

                // Critical migrations are reported finished after the topic migrations and before
                // any data migration.
                await messageQueueTopicsService.CriticalMigrationsFinishedAsync(cancellationToken);

                //// last thing we do in a lock, set system as ready.
                var options = _serviceProvider.GetService<IOptions<KafkaClientSettings>>();
                IMessageBox _messageBox = new MessageBox(messageQueueFactory, null, options, _logger);
                // Posts the ready message to the data topic with the application name and consumer
                // group, and sets the ready flag before sending.
                _messageBox.PostMessage(MetaDataTopic, EventTypes.Migration, [
                    new QueueMigrationMetadata{
                        Data = new Dictionary<string,object>{
                        {"Name", _environmentService.ApplicationName },
                        {"Group", options.Value.GroupId }
                    },
                    MigrationName = MigrationHistoryPostName
                }]);

                options.Value.SetIsReady();
                await _messageBox.Send(cancellationToken);

            }
            finally
            {
                if (lockObject != null)
                {
                    await lockObject.DisposeAsync();
                }
            }

            // Data migrations run after the shared lock is released, each under its own lock. When
            // another holder has a lock, that migration is skipped and stays pending.
            foreach (var migration in queueMigrations.Where(i => i is IQueueDataMigration).Select(i => i as IQueueDataMigration).OrderBy(i => i.Order).ToList())
            {
                lockManager.RegisterLockName(migration.LockId, migration.Name, $"Migrating");
                var lockResult = await lockManager.TryLockAsync(migration.LockId, cancellationToken);
                try
                {
                    if (lockResult.Successful)
                    {
                        // History is re-read for each data migration, so it sees records appended
                        // by the migrations that ran before it.
                        var meta = await GetMetadata(consumer, cancellationToken);

                        await DoMigration(
                            migration,
                            defaultMessageQueueTopicSettings,
                            admin,
                            meta,
                            queueMigrations,
                            messageBox,
                            messageQueueTopicsService,
                            cancellationToken
                        );
                    }
                    else
                    {
                        _logger.Information("Skipping migration {MigrationName} lock is taken", migration.Name);
                    }
                }
                finally
                {
                    if (lockResult != null)
                    {
                        await lockResult.DisposeAsync();
                    }
                }
            }

        }
        catch (Exception e)
        {
            var logLevel = LogEventLevel.Error;

            // Lock conflicts and cancellation are logged as warnings and everything else as an
            // error. The exception is not rethrown, so _task completes normally.
            if (e is LockedException || e is OperationCanceledException)
            {
                logLevel = LogEventLevel.Warning;
            }

            error = e;

            _logger.Write(logLevel, e, "Error performing messagequeue migration");
        }
        finally
        {
            // we grab kafka options, to set application as ready,
            // we ignore concurrency in this instance, but if will get resolved anyway.
            _serviceProvider.GetService<IOptions<KafkaClientSettings>>()?.Value?.SetIsReady();

            await messageQueueTopicsService.MigrationsFinishedAsync(error, cancellationToken);

            // Runs when there was no error or no topic migration is still pending. The cache entry
            // is deleted only when every migration has completed and the list is empty.
            if (error == null || queueMigrations.Count(i => i is TopicMigration) == 0)
            {
                // remove cache if set everything executed correctly.
                var cache = scope.ServiceProvider.GetService<ICacheDatabase>();
                if (cache != null && queueMigrations.Count == 0)
                {
                    await cache.DeleteByKey(MigrationHistoryPostName, false, true);
                }

                // Cancelling here ends the run's token. StopAsync and Dispose then find it already
                // cancelled.
                _cancellationTokenSource.Cancel();
            }

            if (queueMigrations != null)
            {
                // Only migrations that did not complete still hold a scope here, because
                // DoMigration disposes the scope of each successful one.
                foreach (var kv in queueMigrations)
                {
                    kv.MigrationScope?.Dispose();
                }

                queueMigrations.Clear();
            }

            migrationTimmer.Stop();
            _logger.Information("Message queue migration cycle finished in {Elapsed}", migrationTimmer.Elapsed);
        }

    }

    /// <summary>
    /// Runs one migration and delivers the messages it posted. It then writes its history record if
    /// it returned one, reports the outcome to the topics service, and on success removes it from
    /// the pending list.
    /// </summary>
    private async Task DoMigration(
        IQueueMigration migration,
        MessageQueueTopicSettings messageQueueTopicSettings,
        IAdmin admin,
        IReadOnlyCollection<QueueMigrationMetadata> meta,
        LinkedList<IQueueMigration> queueMigrations,
        MigrationMessageBox migrationMessageBox,
        IMessageQueueTopicsService messageQueueTopicsService,
        CancellationToken cancellationToken)
    {

        _logger.Information("Executing MessageQueueMigration; {MigrationName}", migration.Name);
        Exception error = null;

        try
        {
            // Falls back to the root provider when the migration has no scope of its own.
            var provider = migration.MigrationScope?.ServiceProvider ?? _serviceProvider;
            IMessageBox messageBox = new MessageBox(provider.GetService<IMessageQueueFactory>(), null, provider.GetService<IOptions<KafkaClientSettings>>(), _logger);


            var startTimestamp = DateTime.UtcNow;
            var st = Stopwatch.StartNew();

            QueueMigrationMetadata result = null;
            if (migration is TopicMigration topicMigration)
            {
                // The last record with the same name is the most recent one in topic order, or
                // null if this migration has never been recorded.
                result = await topicMigration.ExecuteAsync(messageQueueTopicSettings, meta.LastOrDefault(i => i.MigrationName == migration.Name), admin);
            }
            else if (migration is IQueueDataMigration dataMigration)
            {
                result = await dataMigration.ExecuteAsync(messageQueueTopicSettings, meta.LastOrDefault(i => i.MigrationName == migration.Name), messageBox, migrationMessageBox, admin, cancellationToken);
            }
            else
            {
                throw new ApplicationException($"{migration.Name} is not a IQueueTopicMigration");
            }

            // Send delivers what the migration posted. A null result means there is nothing to
            // wait for.
            var matRet = await messageBox.Send(cancellationToken);
            if (matRet != null)
            {
                await matRet.WaitForCompletion(cancellationToken);
            }

            st.Stop();

            // A null result writes no history record, so the next run still sees only the older
            // record or none.
            if (result is not null)
            {
                result.StartTimestampUtc = startTimestamp;
                result.MigrationName = migration.Name;
                result.TimeTaken = st.Elapsed;
                // Version keeps the migration's own value when set. Otherwise it takes the topic
                // settings version, or 1.0 as a last fallback.
                result.Version ??= messageQueueTopicSettings?.TopicVersion ?? new Version(1, 0);

                _logger.Information("Finished and Stored MessageQueueMigration; {MigrationName} {MigrationTime}", migration.Name, st.Elapsed);

                // History is written only after the migration's own messages have been delivered.
                await AddToMigrationHistory(
                      messageBox,
                      result,
                      cancellationToken
                  );
            }
            else
            {
                _logger.Information("Finished MessageQueueMigration; {MigrationName} {MigrationTime}", migration.Name, st.Elapsed);
            }
        }
        catch (Exception e)
        {
            error = e;
            // The exception is rethrown after being stored, so the finally block can report it and
            // the removal below is skipped.
            throw;
        }
        finally
        {
            // The topics service is told about every migration, whether it succeeded or failed.
            await messageQueueTopicsService.MigrationDone(migration, error, cancellationToken);
        }

        if (error == null)
        {
            // Relies on the unique-name check made before any migration runs.
            var m = queueMigrations.Single(i => i.Name == migration.Name);
            queueMigrations.Remove(m);
            m.MigrationScope?.Dispose();
        }
    }

    private async Task<IReadOnlyCollection<QueueMigrationMetadata>> GetMetadata(IConsumer consumer, CancellationToken cancellationToken)
    {
        // Reads partition 0 of the history topic from its first message.
        consumer.SetAssign([new AssignPartition(MetaTopic, 0, AssignPositionType.Beginning)]);

        List<QueueMigrationMetadata> queueMigrationMetadatas = new List<QueueMigrationMetadata>();
        var envelope = consumer.Consume(cancellationToken);

        // Reading stops when Consume returns null. Each message contributes only the first item of
        // its data.
        while (envelope != null)
        {
            queueMigrationMetadatas.Add(envelope.GetData<QueueMigrationMetadata>().FirstOrDefault());
            envelope = consumer.Consume(cancellationToken);

            // On cancellation the records read so far are returned, and this application's marker
            // is not written.
            if (cancellationToken.IsCancellationRequested)
            {
                return queueMigrationMetadatas;
            }
        }

        // Writes a marker the first time this application runs. The returned list does not include
        // the marker just written.
        if (!queueMigrationMetadatas.Any(i => i.MigrationName == MigrationHistoryPostName))
        {
            //add migration service  not support data migration support
            IMessageBox _messageBox = new MessageBox(_serviceProvider.GetService<IMessageQueueFactory>(), null, _serviceProvider.GetService<IOptions<KafkaClientSettings>>(), _logger);
            await AddToMigrationHistory(
                    _messageBox,
                    new QueueMigrationMetadata { Data = [], MigrationName = MigrationHistoryPostName },
                    cancellationToken
                );
        }

        return queueMigrationMetadatas;
    }

    private async Task EnsureMetaTopicsAsync(IMessageQueueFactory messageQueueFactory, CancellationToken cancellationToken)
    {
        using var admin = new CachedTopicsAdmin(messageQueueFactory.CreateNewAdmin(), [MetaTopic, MetaDataTopic], _logger);
        var topics = admin.GetTopics(false);

        // Creates the topic and then polls about once a second until it appears. On cancellation
        // it returns without confirming the topic exists.
        while (!topics.Any(i => i.Name == MetaTopic))
        {
            //create meta topic
            var metaTopicSettings = new MessageQueueTopicSettings
            {
                Name = MetaTopic,
                Partitions = 1,
                RetationBytes = -1,
                RetentionTime = TimeSpan.Zero
            };

            await admin.CreateTopic(metaTopicSettings);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The delay is not tied to the token, so it always waits the full second.
            await Task.Delay(1000);
            topics = admin.GetTopics(false);
        }

        // Same create-and-poll loop for the data topic, with 10 partitions and 1073741824
        // retention bytes.
        while (!topics.Any(i => i.Name == MetaDataTopic))
        {
            //create meta topic
            var metaTopicSettings = new MessageQueueTopicSettings
            {
                Name = MetaDataTopic,
                Partitions = 10,
                RetationBytes = 1073741824,
                RetentionTime = TimeSpan.Zero
            };

            await admin.CreateTopic(metaTopicSettings);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            await Task.Delay(1000);
            topics = admin.GetTopics(false);
        }
    }

    /// <summary>
    /// Appends one history record and waits for its delivery.
    /// </summary>
    private async Task AddToMigrationHistory(IMessageBox messageBox, QueueMigrationMetadata queueMigrationMetadata, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            _logger.Information("Skipping AddToMigrationHistory due to cancellation.");
            return;
        }

        messageBox.PostMessage(MetaTopic, EventTypes.Metadata, [queueMigrationMetadata]);

        var matRet = await messageBox.Send(cancellationToken);
        // A null send result is quietly ignored when cancellation was requested. Otherwise it is
        // treated as a failed produce and throws.
        if (matRet is null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                _logger.Information("Skipping AddToMigrationHistory because produce was cancelled.");
                return;
            }

            throw new ApplicationException("Unable to kafka produce on metatopic");
        }

        await matRet.WaitForCompletion(cancellationToken);
    }
}
