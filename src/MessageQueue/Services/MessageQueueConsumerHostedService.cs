/*
 * Runs Kafka consumption as a hosted service. StartAsync launches a background startup loop that
 * resolves topics and creates one dedicated background thread per non-empty subscription group and
 * per assignment group, each tracked by a MessageQueueConsumerContext in _threads under
 * _threadsLock. Each thread polls a consumer and routes every result either to an ordered
 * per-partition dispatcher or to the context's bounded channel, which async consumer tasks drain.
 * Both paths run each job through ConsumeJob, then the topics service middleware, then Consume,
 * which calls the handler, commits the offset and writes unordered failures to the failbox.
 * StopAsync cancels the shared token, joins the threads and waits for in-flight handlers; Dispose
 * disposes the contexts.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes;
using Weltetor.Wildcat.Shared.MessageQueue.Services.Context;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Threads;
using Weltetor.Wildcat.Shared.Telemetry.Messaging;
using Confluent.Kafka;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Prometheus;
using Serilog;
using Serilog.Context;
using System.Runtime.ExceptionServices;
using System.Diagnostics;
using System.Collections.Concurrent;
using AskPosition = Weltetor.Wildcat.Shared.MessageQueue.AssignPositionType;
using ConsumeResult = Confluent.Kafka.ConsumeResult<Confluent.Kafka.Ignore, byte[]>;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services
{
    /// <summary>
    /// One instance owns a single cancellation source whose token every consumer context and job
    /// inherits, so cancelling it stops polling threads, channel readers and handlers together.
    /// </summary>
    public class MessageQueueConsumerHostedService : IHostedService, IDisposable
    {
        /// <summary>
        /// Counter names, each registered in the constructor; every "topics" variant carries a
        /// topic label and is increased alongside its unlabelled twin.
        /// </summary>
        private const string _consumedCount = "messagequeue_consumed_count";
        private const string _consumedTopicsCount = "messagequeue_consumed_topics_count";
        private const string _consumeHandleTime = "messagequeue_consume_handle_time";
        private const string _consumeHandleTopicsTime = "messagequeue_consume_handle_topics_time";
        private const string _consumeFailureCount = "messagequeue_consume_failure_count";
        private const string _consumeTopicsFailureCount = "messagequeue_consume_topics_failure_count";

        /// <summary>
        /// Gauge names registered in the constructor.
        /// </summary>
        private const string _consumerTasksGauge = "consumer_tasks";
        private const string _consumerPressureGauge = "consumer_pressure";

        /// <summary>
        /// Serves two roles: the sleep in milliseconds between full-queue retries when
        /// MaxConsumerBlockMs is not positive, and the ordered dispatcher's capacity when
        /// MaxConsumerQueue is not positive.
        /// </summary>
        private const int _defaultConsumerBlockMs = 100;
        /// <summary>
        /// Caps the exponent in GetRetryDelay at 10, which is 1024 seconds before the max-delay cap
        /// applies, and sets the Error-logging interval in GetRetryLogLevel.
        /// </summary>
        private const int _retryEscalateEveryFailures = 10;

        /// <summary>
        /// Retry delay caps: 30 seconds between failed consumer loop runs on a thread, 10 seconds
        /// between failed startup attempts.
        /// </summary>
        private static readonly TimeSpan _consumerRetryMaxDelay = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan _startupRetryMaxDelay = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Static, so shared by every instance; each job, channel or ordered, gets its own timeout
        /// source of this length, and when it fires the job's linked token cancels and ConsumeJob
        /// logs a slow-consuming warning.
        /// </summary>
        public static TimeSpan ConsumerTimeout { get; set; } = TimeSpan.FromSeconds(15);
        /// <summary>
        /// How long StopAsync waits for in-flight handlers after the consumer threads have been
        /// joined.
        /// </summary>
        public static TimeSpan ConsumingTasksStopTimeout { get; set; } = TimeSpan.FromSeconds(10);
        public static TimeSpan ConsumerBlockType { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Created once per instance; cancelled by StopAsync and Dispose, and disposed only by
        /// Dispose.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IMessageQueueFactory _messageQueueFactory;
        private readonly IMessageQueueTopicsService _messageQueueTopicsService;
        /// <summary>
        /// Contexts of the consumer threads created by the current startup attempt; every read and
        /// write happens under _threadsLock, and each startup attempt empties it first.
        /// </summary>
        private readonly List<MessageQueueConsumerContext> _threads;
        private readonly object _threadsLock = new();
        private readonly ILogger _logger;
        private readonly IMetricsManager _metricsManager;
        private readonly IServiceProvider _serviceProvider;
        private readonly KafkaClientSettings _kafkaClientSettings;
        /// <summary>
        /// Evaluated once at construction, so a later change to the minimum log level does not
        /// switch verbose envelope logging on or off.
        /// </summary>
        private readonly bool _willLogVerbose;

        private bool _disposedValue;

        // Set once shutdown begins. Cancelled operations while stopping are routine and are
        // logged at Debug rather than escalating to Error.
        private volatile bool _isShuttingDown;

        /// <summary>
        /// Only stores dependencies and registers the counters and gauges; no consumers or threads
        /// exist until StartAsync.
        /// </summary>
        public MessageQueueConsumerHostedService(IMessageQueueFactory messageQueueFactory, IMessageQueueTopicsService messageQueueTopicsService, ILogger logger, IMetricsManager metricsManager, IServiceProvider serviceProvider, IOptions<KafkaClientSettings> kafkaSettings)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _messageQueueFactory = messageQueueFactory;
            _messageQueueTopicsService = messageQueueTopicsService;
            _threads = new List<MessageQueueConsumerContext>();
            _logger = logger;
            _metricsManager = metricsManager;
            _serviceProvider = serviceProvider;
            _kafkaClientSettings = kafkaSettings.Value;
            _willLogVerbose = _logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose);

            _metricsManager.InitializeCounter(_consumedCount, "Total number of message queue envelopes consumed");
            _metricsManager.InitializeCounter(_consumedTopicsCount, "Total number of message queue envelopes consumed by topic", "topic");
            _metricsManager.InitializeCounter(_consumeHandleTime, "Total time spent handling the consumed message queue envelopes");
            _metricsManager.InitializeCounter(_consumeHandleTopicsTime, "Total time spent handling the consumed message queue envelopes by topic", "topic");
            _metricsManager.InitializeCounter(_consumeFailureCount, "Total number of message queue envelopes that failed to be consumed and put into failbox");
            _metricsManager.InitializeCounter(_consumeTopicsFailureCount, "Total number of message queue envelopes that failed to be consumed and put into failbox by topic", "topic");
            _metricsManager.InitializeGauge(_consumerTasksGauge, "Current number of active consumer tasks by topic", "topic");

            _metricsManager.InitializeGauge(_consumerPressureGauge, "Consumer channel pressure per topic: 1000 = saturated, -1000 = healthy", "topic");
        }

        /// <summary>
        /// Returns the snapshot plus topics fetched for consumed names it lacks. Blank names are
        /// dropped and matching ignores case. Example: snapshot {orders}, names {"Orders",
        /// "payments", " "} gives missing {"payments"}, so one request asks only for payments. When
        /// nothing is missing, the snapshot itself is returned, an empty array if it was null. The
        /// fetched set may hold fewer topics than were missing, so callers must not assume every
        /// name now resolves.
        /// </summary>
        public static IReadOnlyCollection<ITopic> CompleteSnapshot(
            IAdmin admin,
            IReadOnlyCollection<ITopic>? snapshot,
            IEnumerable<string> consumeTopicNames,
            ILogger? logger)
        {
            snapshot ??= Array.Empty<ITopic>();
            List<string> missingTopicNames = consumeTopicNames
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(name => !snapshot.Any(topic => string.Equals(topic.Name, name, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            if (missingTopicNames.Count == 0)
                return snapshot;

            IReadOnlyCollection<ITopic> fetched = admin.GetTopics(false, missingTopicNames);
            logger?.Information(
                "Kafka topic snapshot completed with {FetchedTopicCount} of {MissingTopicCount} consumed topic(s) owned by other services: {TopicNames}",
                fetched.Count,
                missingTopicNames.Count,
                missingTopicNames);
            // The result is a new list; the incoming snapshot is not modified.
            return snapshot.Concat(fetched).ToList();
        }

        /// <summary>
        /// Returns immediately, while startup runs in the background on the service's own token,
        /// not the host's. Once any consumer thread is registered, further calls do nothing.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.Information("Starting MessageQueueConsumerHostedService");

            lock (_threadsLock)
            {
                if (_threads.Count > 0)
                    return Task.CompletedTask;
            }

            // Discarded task: InternalStartAsync handles and retries its own failures, and ends
            // with a cancelled task once the service token is cancelled.
            _ = InternalStartAsync(_cancellationTokenSource.Token);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets _isShuttingDown before cancelling so that cancellations raised by the stop are
        /// logged at Debug rather than as errors. The host's cancellationToken is not consulted.
        /// Worst case: three threads that each miss their 5 second join, plus the default 10 second
        /// handler wait, give about 25 seconds.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.Information("Stopping MessageQueueConsumerHostedService");

            _isShuttingDown = true;

            if (!_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource.Cancel();

            List<MessageQueueConsumerContext> contexts;
            lock (_threadsLock)
            {
                // The copy is taken under the lock and the joins happen outside it, because
                // ConsumeJob takes _threadsLock and holding it here could stall handlers that are
                // being waited on.
                contexts = _threads.ToList();
            }

            // Thread.Join and WaitForConsumingTasks block synchronously, so they run on a pool
            // thread instead of the caller's.
            await Task.Run(() =>
            {
                // give consumer threads a chance to stop polling before waiting on their handlers
                foreach (var context in contexts)
                {
                    if (!context.ConsumerThread.Join(TimeSpan.FromSeconds(5)))
                        _logger.Warning("{KafkaConsumerThread} did not stop within the shutdown timeout", context.ConsumerThread.Name);
                }

                // wait for in flight consume handlers so none are killed mid handle, post handle
                if (!WaitForConsumingTasks(contexts, ConsumingTasksStopTimeout))
                    _logger.Warning("{ConsumingTaskCount} consumer tasks did not finish within {ConsumingTasksStopTimeout} of shutdown", contexts.Sum(c => c.CurrentTasks), ConsumingTasksStopTimeout);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Standard dispose pattern; there is no finalizer, so SuppressFinalize has no further
        /// effect here.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Decodes the envelope using the configured topic prefix, pushes its correlation id onto
        /// the log context and hands it to the topics service middleware with Consume as the final
        /// step. Any failure is logged according to its type and rethrown to the caller:
        /// ConsumeFromConsumer on the channel path, or the ordered dispatcher through
        /// ConsumeOrderedJob.
        /// </summary>
        public async Task ConsumeJob(ConsumeJobContext consumeJobContext)
        {
            IEnvelope? envelope = null;
            try
            {
                envelope = consumeJobContext.GetEnvelope(_kafkaClientSettings.TopicPrefix);

                using var logCtx = LogContext.PushProperty("XCorrelationId", envelope.XCorrelationId);

                if (_willLogVerbose)
                    _logger.Verbose("Consuming envelope {Envelope}", JsonConvert.SerializeObject(envelope));

                IMessageQueueConsumerContext? messageQueueConsumerContext;
                lock (_threadsLock)
                {
                    // A job without its own context falls back to the first registered thread's
                    // context; if none is registered yet, the loop below re-checks once per
                    // second.
                    messageQueueConsumerContext = consumeJobContext.MessageQueueConsumerContext ?? _threads.FirstOrDefault();
                }
                // CancellationToken.None is treated as "no token set", and the service-wide token
                // is used instead.
                var messageQueueConsumerCancellationToken = consumeJobContext.CancellationToken == CancellationToken.None ? _cancellationTokenSource.Token : consumeJobContext.CancellationToken;
                while (messageQueueConsumerContext == null)
                {
                    // Throws once the token is cancelled, so this wait cannot outlive shutdown or
                    // the job's timeout.
                    await Task.Delay(1000, messageQueueConsumerCancellationToken);
                    lock (_threadsLock)
                    {
                        messageQueueConsumerContext = _threads.FirstOrDefault();
                    }
                }

                await _messageQueueTopicsService.ConsumeMiddleware(envelope, messageQueueConsumerContext, consumeJobContext.Consumer, Consume, messageQueueConsumerCancellationToken);
            }
            catch (Exception ex)
            {
                // Pure shutdown / rebalance cancellation is routine and must not page anyone.
                Serilog.Events.LogEventLevel consumeJobLogLevel = Serilog.Events.LogEventLevel.Error;

                // Cancellation, lock and disposal exceptions only choose a level and are not
                // written in this method. Kafka errors are logged at Error when fatal or flagged
                // as errors, otherwise at Warning. Anything else is logged at Error.
                if ((ex is OperationCanceledException) && _isShuttingDown)
                {
                    consumeJobLogLevel = Serilog.Events.LogEventLevel.Debug;
                }
                else if ((ex is LockedException) || (ex is OperationCanceledException) || (ex is ObjectDisposedException))
                {
                    consumeJobLogLevel = Serilog.Events.LogEventLevel.Warning;
                }
                else if (ex is KafkaException kafkaEx)
                {
                    consumeJobLogLevel = kafkaEx.Error.IsFatal || kafkaEx.Error.IsError
                        ? Serilog.Events.LogEventLevel.Error
                        : Serilog.Events.LogEventLevel.Warning;
                    _logger.Write(consumeJobLogLevel, ex, "ConsumeJob Kafka Exception: {ErrorCode} {ErrorMessage}", kafkaEx.Error.Code, kafkaEx.Error.Reason);
                }
                else
                {
                    _logger.Write(consumeJobLogLevel, ex, "ConsumeJob");
                }

                // Rethrows with the original stack, so the caller sees the same exception.
                throw;
            }
            finally
            {
                // the envelope (and Topic) is captured inside the try above, so it can still be
                // null when logging. guard so timeout detection reports envelope: null rather than
                // throwing NullReferenceException out of this finally and losing the original error.
                if (consumeJobContext.TimeoutCancellationToken.IsCancellationRequested)
                    _logger.Warning("Slow consuming: {Topic} {TypeName}", envelope?.Topic, envelope?.TypeName);
            }
        }

        /// <summary>
        /// Polls every 50 ms until no context reports running tasks. Returns true on success or on
        /// an empty collection, and false once the timeout has elapsed. With a 10 second timeout,
        /// that is at most about 200 checks.
        /// </summary>
        internal static bool WaitForConsumingTasks(IReadOnlyCollection<MessageQueueConsumerContext> contexts, TimeSpan timeout)
        {
            Stopwatch timer = Stopwatch.StartNew();
            while (contexts.Any(c => c.CurrentTasks > 0))
            {
                if (timer.Elapsed >= timeout)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Body of one async consumer task. It drains the context's channel one job at a time,
        /// giving each job a fresh timeout linked to the thread's token. An exception from
        /// ConsumeJob ends the task, because the catch sits outside the loop. On exit it records
        /// the task's end on the context and, unless cancelled, asks CheckConsumingTasks whether a
        /// replacement task should start.
        /// </summary>
        internal async Task ConsumeFromConsumer(MessageQueueConsumerContext messageQueueConsumerContext, CancellationToken cancellationToken)
        {
            var channel = messageQueueConsumerContext.GetChannel();
            try
            {
                await foreach (var consumeJobContext in channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    // Both sources are disposed once the job returns, so per-job timers do not
                    // pile up; ConsumerTimeout defaults to 15 seconds.
                    using (var timeoutSource = new CancellationTokenSource(ConsumerTimeout))
                    using (var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token))
                    {
                        consumeJobContext.CancellationToken = linkedSource.Token;
                        consumeJobContext.TimeoutCancellationToken = timeoutSource.Token;

                        await ConsumeJob(consumeJobContext).ConfigureAwait(false);
                    }

                    // Retires surplus tasks. Example: with MaxTasks 4, a fifth running task exits
                    // after its job; with the channel empty and two tasks running, this one exits
                    // and one remains. When the reader cannot report a count, only the MaxTasks
                    // check applies.
                    if (messageQueueConsumerContext.CurrentTasks > messageQueueConsumerContext.MaxTasks || (channel.Reader.CanCount && channel.Reader.Count == 0 && messageQueueConsumerContext.CurrentTasks > 1))
                        break;
                }
            }
            catch (Exception ex)
            {
                // Cancellation / disposal while stopping is routine; do not escalate to Error.
                var taskLogLevel = Serilog.Events.LogEventLevel.Error;

                // Unlike ConsumeJob, every case here is written to the log at the level chosen.
                if ((ex is OperationCanceledException) && _isShuttingDown)
                {
                    taskLogLevel = Serilog.Events.LogEventLevel.Debug;
                }
                else if ((ex is LockedException) || (ex is OperationCanceledException) || (ex is ObjectDisposedException))
                {
                    taskLogLevel = Serilog.Events.LogEventLevel.Warning;
                }
                else if (ex is KafkaException kafkaEx && kafkaEx.Error.Code == ErrorCode.IllegalGeneration)
                {
                    // the group has rebalanced since this message was fetched, so its offset
                    // belongs to an older generation and is not committed.
                    taskLogLevel = Serilog.Events.LogEventLevel.Warning;
                }

                _logger.Write(taskLogLevel, ex, "Error in consumer task");
            }
            finally
            {
                // Runs however the loop ended. Without the restart check, a channel left with
                // pending jobs and no readers would be drained only when RunConsumer next writes
                // to it.
                messageQueueConsumerContext.TaskFinished();
                if (!cancellationToken.IsCancellationRequested)
                {
                    if (messageQueueConsumerContext.CurrentTasks <= 0)
                        CheckConsumingTasks(messageQueueConsumerContext);
                }
            }
        }

        /// <summary>
        /// The disposing flag is not consulted, and a second call does nothing. Threads are not
        /// joined; cancelling the token is what makes them leave their loops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _logger.Information("Disposing MessageQueueConsumerHostedService");
                _isShuttingDown = true;

                // cancel without waiting so we never block on (or join) ourself.
                _cancellationTokenSource.Cancel();

                List<MessageQueueConsumerContext> contexts;
                lock (_threadsLock)
                {
                    contexts = _threads.ToList();
                    // Cleared under the lock so that ConsumeJob and StopAsync no longer find these
                    // contexts once they are being disposed.
                    _threads.Clear();
                }
                foreach (var context in contexts)
                {
                    context.Dispose();
                }

                // Disposed last, after every context that holds its token has been disposed.
                _cancellationTokenSource.Dispose();

                _disposedValue = true;
            }
        }

        // exponential delay between failed attempts (e.g. the broker being unreachable),
        // capped at the given maximum.
        private static TimeSpan GetRetryDelay(int consecutiveFailures, TimeSpan maxDelay)
        {
            // Doubles per failure, starting at 1 second. Example: failures 1→1 s, 3→4 s, 5→16 s
            // (capped to 10 s at startup), 6→32 s (capped to 30 s for consumer loops). Zero or
            // negative counts give 1 second.
            TimeSpan delay = TimeSpan.FromSeconds(Math.Pow(2, Math.Min(Math.Max(consecutiveFailures - 1, 0), _retryEscalateEveryFailures)));
            return delay > maxDelay ? maxDelay : delay;
        }

        // the first failure and every tenth one after it are logged as Error; everything
        // between stays at Debug to keep expected retry noise down.
        private static Serilog.Events.LogEventLevel GetRetryLogLevel(int consecutiveFailures)
        {
            // A count of zero or less also yields Error.
            return consecutiveFailures <= 1 || consecutiveFailures % _retryEscalateEveryFailures == 0
                ? Serilog.Events.LogEventLevel.Error
                : Serilog.Events.LogEventLevel.Debug;
        }

        /// <summary>
        /// Keeps the known topics whose name matches a consumed name, ignoring case; a null
        /// snapshot yields an empty list. RunConsumer compares the count of the result with the
        /// number of distinct names to detect missing topics.
        /// </summary>
        private static IReadOnlyCollection<ITopic> SelectConsumed(
            IReadOnlyCollection<ITopic>? knownTopics,
            IReadOnlyCollection<string> consumeTopicNames)
        {
            if (knownTopics == null)
                return Array.Empty<ITopic>();

            return knownTopics
                .Where(i => consumeTopicNames.Any(x => string.Equals(x, i.Name, StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        /// <summary>
        /// Retries until a complete startup or cancellation. Each attempt disposes the contexts of
        /// the previous attempt, starts the topics service, reads topics through a cached admin,
        /// builds the non-empty subscription and assignment groups, completes the snapshot with
        /// consumed topics owned elsewhere, and creates one thread per group. Cancellations retry
        /// after 1 second without counting as failures; other failures back off through
        /// GetRetryDelay, capped at 10 seconds.
        /// </summary>
        private async Task InternalStartAsync(CancellationToken cancellationToken)
        {
            int consecutiveFailures = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    List<MessageQueueConsumerContext> oldContexts;
                    lock (_threadsLock)
                    {
                        // A failed earlier attempt may already have started threads; their
                        // contexts are removed and disposed so the retry starts from an empty
                        // list.
                        oldContexts = _threads.ToList();
                        _threads.Clear();
                    }

                    foreach (var context in oldContexts)
                        context.Dispose();

                    await _messageQueueTopicsService.Start(cancellationToken);

                    // The cached admin is built from the topics service's distinct topic list and
                    // disposed at the end of this block, after every thread has been created.
                    using (IAdmin admin = new CachedTopicsAdmin(
                        _messageQueueFactory.CreateNewAdmin(),
                        _messageQueueTopicsService.GetTopics().Distinct().ToList(),
                        _logger))
                    {
                        IReadOnlyCollection<ITopic> knownTopics = admin.GetTopics(false);
                        cancellationToken.ThrowIfCancellationRequested();

                        List<IReadOnlyCollection<string>> subscriptionTopicNames = _messageQueueTopicsService
                            .GetSubscriptionTopics(knownTopics)
                            .Where(i => i.Count > 0)
                            .ToList();

                        List<IReadOnlyCollection<AssignPartition>> assignmentTopicNames = _messageQueueTopicsService
                            .GetAssignmentTopics(knownTopics)
                            .Where(i => i.Count > 0)
                            .ToList();

                        // Both groups' topic names are fed in, so topics this service consumes but
                        // does not list itself still reach the snapshot handed to each thread.
                        knownTopics = CompleteSnapshot(
                            admin,
                            knownTopics,
                            subscriptionTopicNames.SelectMany(i => i)
                                .Concat(assignmentTopicNames.SelectMany(i => i.Select(x => x.Topic))),
                            _logger);

                        foreach (var subscriptionTopicName in subscriptionTopicNames)
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            // Subscription names become AssignPartition entries with partition 0
                            // and the Subscribe type, so both kinds of group share CreateNewThread
                            // and RunConsumer.
                            CreateNewThread(subscriptionTopicName.Select(i => new AssignPartition(i, 0, AskPosition.Subscribe)).ToList(), knownTopics);
                        }

                        foreach (var assignmentTopicName in assignmentTopicNames)
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            CreateNewThread(assignmentTopicName, knownTopics);
                        }
                    }

                    lock (_threadsLock)
                    {
                        // Logged under the lock because it reads _threads; it counts subscribe and
                        // non-subscribe entries over all threads.
                        _logger.Information(
                            "Multi-threaded consumer started with {KafkaConsumerThreadCount} threads consuming {TopicSubscriptionCount} subscriptions {TopicAssignmentCount} assignments. Topics: {TopicNames}",
                            _threads.Count,
                            _threads.SelectMany(i => i.ConsumeTopics).Where(i => i.AssignType == AskPosition.Subscribe).Count(),
                            _threads.SelectMany(i => i.ConsumeTopics).Where(i => i.AssignType != AskPosition.Subscribe).Count(),
                            _threads.SelectMany(i => i.ConsumeTopics.Select(x => x.Topic)).Distinct());
                    }

                    break;
                }
                catch (Exception ex)
                {
                    TimeSpan retryDelay = TimeSpan.FromSeconds(1);
                    if (ex is not OperationCanceledException and not TaskCanceledException)
                    {
                        consecutiveFailures++;
                        retryDelay = GetRetryDelay(consecutiveFailures, _startupRetryMaxDelay);
                        _logger.Write(GetRetryLogLevel(consecutiveFailures), ex, "MessageQueueConsumerMultiThreadService StartAsync failed, retrying in {RetryDelay} ({ConsecutiveFailures} consecutive failures)", retryDelay, consecutiveFailures);
                    }
                    // With a cancelled token this delay throws, which ends the method.
                    await Task.Delay(retryDelay, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Creates a background thread, so it does not keep the process alive, and builds its
        /// context with a max task count resolved from the group's topic names, the configured
        /// queue size, and the topic snapshot. The name is "consumer_thread_&lt;first
        /// topic&gt;_&lt;n&gt;" with the lowest free n; for example, an existing
        /// "consumer_thread_orders_1" makes the new one "_2". Callers pass only non-empty groups,
        /// which First requires.
        /// </summary>
        private void CreateNewThread(IReadOnlyCollection<AssignPartition> assignment, IReadOnlyCollection<ITopic> knownTopics)
        {
            var thread = new Thread(ConsumerThreadProcess)
            {
                IsBackground = true
            };

            var messageQueueConsumerContext = new MessageQueueConsumerContext(
                assignment,
                _cancellationTokenSource.Token,
                thread,
                _kafkaClientSettings.ResolveMaxConsumerTasks(assignment.Select(i => i.Topic)),
                _kafkaClientSettings.MaxConsumerQueue,
                _metricsManager,
                knownTopics);

            int threadNumber = 1;
            thread.Name = "consumer_thread_" + assignment.First().Topic + "_" + threadNumber;

            lock (_threadsLock)
            {
                while (_threads.Any(i => i.ConsumerThread.Name == thread.Name))
                {
                    thread.Name = "consumer_thread_" + assignment.First().Topic + "_" + ++threadNumber;
                }

                // Registered before Start, so StopAsync and Dispose can see the context as soon as
                // the thread runs.
                _threads.Add(messageQueueConsumerContext);
            }

            thread.Start(messageQueueConsumerContext);
        }

        /// <summary>
        /// Thread body. It runs the start middleware once and gives up for good if that throws.
        /// Afterwards it rebuilds the consumer through RunConsumer until cancelled. Cancellation
        /// exceptions end the thread; an interrupt without cancellation re-enters the loop; any
        /// other failure backs off through GetRetryDelay, capped at 30 seconds.
        /// </summary>
        private void ConsumerThreadProcess(object? arg)
        {
            var context = arg as MessageQueueConsumerContext;
            var cancellationToken = context!.CancellationToken;

            _logger.Information("{KafkaConsumerThread} Start", Thread.CurrentThread.Name);

            // run the startup hook before polling so only explicit startup failures are fatal
            try
            {
                // The middleware is asynchronous, but this thread is synchronous, so it is waited
                // on here.
                Weltetor.Wildcat.Shared.Extensions.TaskExtensions.RunSync(() => _messageQueueTopicsService.ConsumeStartMiddleware(context));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{KafkaConsumerThread} ConsumeStartMiddleware threw an exception", Thread.CurrentThread.Name);
                return;
            }

            int consecutiveFailures = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    RunConsumer(context, _logger);
                    // RunConsumer also returns normally after its missing-topic wait, which resets
                    // the count, so that path never escalates the backoff.
                    consecutiveFailures = 0;
                }
                catch (OperationCanceledException ex)
                {
                    if (_willLogVerbose)
                        _logger.Verbose("{KafkaConsumerThread} consumer loop ended: {ExceptionType}", Thread.CurrentThread.Name, ex.GetType().Name);
                    break;
                }
                catch (ThreadInterruptedException ex)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        if (_willLogVerbose)
                            _logger.Verbose("{KafkaConsumerThread} consumer loop ended: {ExceptionType}", Thread.CurrentThread.Name, ex.GetType().Name);
                        break;
                    }

                    if (_willLogVerbose)
                        _logger.Verbose("{KafkaConsumerThread} thread interrupted without cancellation, re-entering consumer loop", Thread.CurrentThread.Name);
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    consecutiveFailures++;
                    TimeSpan delay = GetRetryDelay(consecutiveFailures, _consumerRetryMaxDelay);
                    _logger.Write(GetRetryLogLevel(consecutiveFailures), ex, "{KafkaConsumerThread} consumer loop failed, retrying in {RetryDelay} ({ConsecutiveFailures} consecutive failures)", Thread.CurrentThread.Name, delay, consecutiveFailures);

                    // Returns early when the token is cancelled, so shutdown does not wait out the
                    // backoff.
                    cancellationToken.WaitHandle.WaitOne(delay);
                }
            }

            _logger.Information("{KafkaConsumerThread} Shutdown", Thread.CurrentThread.Name);
        }

        /// <summary>
        /// One consumer lifetime. It checks that every topic exists, creates the consumer (in
        /// ordered mode only when every topic is ordered) and the ordered dispatcher, subscribes or
        /// assigns, then polls until cancelled. Any exception disposes both the consumer and the
        /// dispatcher, and ConsumerThreadProcess builds them again.
        /// </summary>
        private void RunConsumer(MessageQueueConsumerContext messageQueueConsumerContext, ILogger logger)
        {
            var cancellationToken = messageQueueConsumerContext.CancellationToken;

            var topicNames = messageQueueConsumerContext.ConsumeTopics.Select(i => i.Topic).Distinct().ToList();

            // The snapshot from the context may be null, which SelectConsumed turns into an empty
            // list and so forces the direct lookup below.
            IReadOnlyCollection<ITopic>? knownTopics = messageQueueConsumerContext.TakeKnownTopics();
            var consumedTopics = SelectConsumed(knownTopics, topicNames);

            // snapshot may be stale (topic created after it) or may exclude a topic it cannot know
            // about (consumed from another service). send one bulk request for just the missing
            // names; if that still finds nothing, treat it as genuinely missing and back off
            // without building a consumer.
            if (consumedTopics.Count != topicNames.Count)
            {
                using (IAdmin admin = _messageQueueFactory.CreateNewAdmin())
                {
                    knownTopics = admin.GetTopics(false, topicNames);
                }
                consumedTopics = SelectConsumed(knownTopics, topicNames);
            }

            // Still missing: waits up to a minute, ending early on cancellation, then returns so
            // ConsumerThreadProcess calls this method again.
            if (consumedTopics.Count != topicNames.Count)
            {
                logger.Error("Missing one or more topics {TopicNames}", topicNames);
                cancellationToken.WaitHandle.WaitOne(TimeSpan.FromMinutes(1));
                return;
            }

            using IConsumer consumer = messageQueueConsumerContext.ConsumeTopics.Any() && messageQueueConsumerContext.ConsumeTopics.All(i => _kafkaClientSettings.IsOrderedTopic(i.Topic))
                ? _messageQueueFactory.CreateNewConsumer(true)
                : _messageQueueFactory.CreateNewConsumer();

            // Ordered jobs are handed to ConsumeOrderedJob by the dispatcher. Its capacity is
            // MaxConsumerQueue, or 100 when that is not positive.
            using var orderedDispatcher = new OrderedPartitionDispatcher(
                _kafkaClientSettings.MaxConsumerQueue > 0 ? _kafkaClientSettings.MaxConsumerQueue : _defaultConsumerBlockMs,
                ConsumeOrderedJob,
                logger,
                cancellationToken);
            // When the consumer reports revoked partitions, the dispatcher is told about them
            // through Revoke.
            if (consumer is IPartitionRevocationSource revocationSource)
                revocationSource.PartitionRevoked += orderedDispatcher.Revoke;

            // if all topics are subscribe topics, we can use subscribe mode
            if (messageQueueConsumerContext.ConsumeTopics.All(i => i.AssignType == AskPosition.Subscribe))
            {
                using (LogContext.PushProperty("KafkaConsumerThread", messageQueueConsumerContext.ConsumerThread.Name))
                {
                    logger.Information("Starting consumer with subscription: {TopicNames}", messageQueueConsumerContext.ConsumeTopics.Select(i => i.Topic).Distinct());
                }

                // Subscribe mode is used only when every entry is a subscription; a group that
                // mixes kinds goes through SetAssign with all of its entries.
                consumer.SetSubscription(messageQueueConsumerContext.ConsumeTopics.Select(i => i.Topic));
            }
            else
            {
                using (LogContext.PushProperty("KafkaConsumerThread", messageQueueConsumerContext.ConsumerThread.Name))
                {
                    logger.Information("Starting consumer with assignment: {TopicNames}", messageQueueConsumerContext.ConsumeTopics.Select(i => i.Topic).Distinct());
                }

                consumer.SetAssign(messageQueueConsumerContext.ConsumeTopics);
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                // Blocks until a message arrives or the token is cancelled; a null result is
                // skipped.
                var result = consumer.Consume(cancellationToken);

                if (result != null)
                {
                    var channel = messageQueueConsumerContext.GetChannel();
                    // The job carries this consumer, so Consume commits offsets through the same
                    // consumer that fetched the message.
                    var job = new ConsumeJobContext(messageQueueConsumerContext, consumer, result);

                    // Ordered topics bypass the channel. A full dispatcher is retried every
                    // MaxConsumerBlockMs (100 ms when not positive); after 30 seconds the
                    // TimeoutException tears down this consumer. At 100 ms that is roughly 300
                    // attempts.
                    if (_kafkaClientSettings.IsOrderedTopic(result.Topic))
                    {
                        var enqueueTimer = Stopwatch.StartNew();
                        while (!orderedDispatcher.TryWrite(result.Topic, result.Partition, job))
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            if (enqueueTimer.Elapsed > TimeSpan.FromSeconds(30))
                                throw new TimeoutException("Ordered consumer queue remained full for 30 seconds.");
                            Thread.Sleep(_kafkaClientSettings.MaxConsumerBlockMs > 0 ? _kafkaClientSettings.MaxConsumerBlockMs : _defaultConsumerBlockMs);
                        }

                        continue;
                    }

                    // Unordered path: each failed write to the bounded channel raises the pressure
                    // gauge, checks cancellation, may start another reader task, then sleeps.
                    while (!channel.Writer.TryWrite(job))
                    {
                        // channel is full (bounded). wait for capacity rather than overwriting.
                        messageQueueConsumerContext.IncreasePressure();
                        cancellationToken.ThrowIfCancellationRequested();

                        // re-check for spare task capacity while blocked so the full channel
                        // keeps being drained.
                        CheckConsumingTasks(messageQueueConsumerContext);

                        Thread.Sleep(_kafkaClientSettings.MaxConsumerBlockMs > 0 ? _kafkaClientSettings.MaxConsumerBlockMs : _defaultConsumerBlockMs);
                    }

                    // Runs after a successful write; the task check lets reader tasks grow with
                    // load, up to whatever CheckShouldCreateNewTask allows.
                    messageQueueConsumerContext.DecreasePressure();
                    CheckConsumingTasks(messageQueueConsumerContext);
                }
            }
        }

        /// <summary>
        /// Starts a consumer task without awaiting it when the context reports spare task capacity;
        /// failures inside the task are caught and logged in ConsumeFromConsumer itself.
        /// </summary>
        private void CheckConsumingTasks(MessageQueueConsumerContext messageQueueConsumerContext)
        {
            if (messageQueueConsumerContext.CheckShouldCreateNewTask())
            {
                _ = ConsumeFromConsumer(messageQueueConsumerContext, messageQueueConsumerContext.CancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Ordered counterpart of the per-job timeout wiring in ConsumeFromConsumer; the
        /// dispatcher's token is linked with a fresh ConsumerTimeout, and exceptions propagate back
        /// to the dispatcher.
        /// </summary>
        private async Task ConsumeOrderedJob(ConsumeJobContext job, CancellationToken cancellationToken)
        {
            using var timeout = new CancellationTokenSource(ConsumerTimeout);
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token);
            job.CancellationToken = linked.Token;
            job.TimeoutCancellationToken = timeout.Token;
            await ConsumeJob(job).ConfigureAwait(false);
        }

        /// <summary>
        /// Final middleware step. It records metrics, opens a consumer trace span, pushes envelope
        /// details onto the log context, sets the culture and correlation id, and calls the
        /// handler. Success, or an unordered envelope no handler accepted, commits the offset. An
        /// ordered failure is rethrown uncommitted. An unordered failure is written to the failbox
        /// and committed only if that write succeeded; version mismatches are committed without a
        /// failbox entry.
        /// </summary>
        private async Task Consume(IEnvelope envelope, IMessageQueueConsumerContext messageQueueConsumerContext, IConsumer? consumer, IXCorrelationIdProvider correlationIdProvider, IMessageQueueConsumerService messageQueueConsumerService, IThreadLanguageService threadLanguageService, ILogger logger, CancellationToken cancellationToken)
        {
            _metricsManager.Increase(_consumedCount);
            _metricsManager.Increase(_consumedTopicsCount, 1, envelope.Topic);

            var correlationId = envelope?.XCorrelationId ?? Guid.NewGuid();

            var serilogLogger = logger.ForContext(typeof(MessageQueueConsumerHostedService));

            // continue the producer's trace from the envelope as a consumer span.
            using var inboundActivity = MessagingTelemetry.StartConsumerActivity(envelope, correlationId);

            using var isBackgroundJobCtx = LogContext.PushProperty("IsBackgroundJob", consumer == null);
            using var consumerCtx = LogContext.PushProperty("KafkaConsumerThread", messageQueueConsumerContext.ConsumerThread.Name);
            using var correlationIdCtx = LogContext.PushProperty("XCorrelationId", correlationId);
            // envelope identification flows onto every log written while the message is handled.
            using var envelopeTopicCtx = LogContext.PushProperty("EnvelopeTopic", envelope.Topic);
            using var envelopeTypeCtx = LogContext.PushProperty("EnvelopeType", envelope.Type);
            using var envelopeEventCtx = LogContext.PushProperty("EnvelopeEvent", envelope.Type.ToString());
            using var envelopeVersionCtx = LogContext.PushProperty("EnvelopeVersion", envelope.Version?.ToString());
            using var envelopeOriginalTimeCtx = LogContext.PushProperty("EnvelopeOriginalTime", envelope.OriginalTime);

            // The culture and correlation id are set before Handle, so code running inside the
            // handler sees them.
            threadLanguageService.SetThreadLanguage(envelope.Culture);

            correlationIdProvider.SetCorrelationId(correlationId);

            var sw = Stopwatch.StartNew();

            try
            {
                if (await messageQueueConsumerService.Handle(envelope, cancellationToken))
                {
                    if (serilogLogger.IsEnabled(Serilog.Events.LogEventLevel.Information))
                        serilogLogger.Information("Consumed message from topic {EnvelopeTopic} with type {EnvelopeType} and event {EnvelopeEvent} and version {EnvelopeVersion} in {Elapsed}", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), envelope.Version?.ToString(), sw.Elapsed);
                }
                else
                {
                    // An ordered message that no handler accepts is treated as a failure, so its
                    // offset is not committed past it.
                    if (_kafkaClientSettings.IsOrderedTopic(envelope.Topic))
                        throw new InvalidOperationException($"No handler accepted ordered message {envelope.TypeName} on {envelope.Topic}.");
                    serilogLogger.Debug("Envelope from topic {EnvelopeTopic} with type {EnvelopeType} and event {EnvelopeEvent} and version {EnvelopeVersion} was not handled", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), envelope.Version?.ToString());
                }

                // ordered topics park the partition in the outer catch and let them retry
                if (_kafkaClientSettings.IsOrderedTopic(envelope.Topic))
                    cancellationToken.ThrowIfCancellationRequested();

                // A null consumer skips committing; the IsBackgroundJob log property records that
                // case.
                consumer?.Commit(envelope);
            }
            catch (Exception ex)
            {
                // The relevant exception drives logging, trace status and the version check, while
                // the original ex is what gets rethrown or stored in the failbox.
                Exception relevantException = ex.GetRelevantException();

                if (_kafkaClientSettings.IsOrderedTopic(envelope.Topic))
                {
                    _metricsManager.Increase(_consumeFailureCount);
                    _metricsManager.Increase(_consumeTopicsFailureCount, 1, envelope.Topic);
                    inboundActivity?.SetStatus(ActivityStatusCode.Error, relevantException.Message);
                    // Rethrows with the original stack, skipping the failbox, the commit and the
                    // handling-time metrics below, so the partition's offset stays put.
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }

                inboundActivity?.SetStatus(ActivityStatusCode.Error, relevantException.Message);
                inboundActivity?.AddException(relevantException);

                _metricsManager.Increase(_consumeFailureCount);
                _metricsManager.Increase(_consumeTopicsFailureCount, 1, envelope.Topic);

                // Only version mismatches clear this flag; every other failure goes to the
                // failbox.
                bool shouldWriteExceptionToFailbox = true;

                if (relevantException is CustomException)
                {
                    if (relevantException is VersionException versionEx)
                    {
                        if (versionEx.ReceivedVersion > versionEx.ExpectedVersion)
                            serilogLogger.Error("Envelope from topic {Topic} with type {Type} and event {Event} and with version {ReceivedVersion} is higher than expected {ExpectedVersion}", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), versionEx.ReceivedVersion?.ToString(), versionEx.ExpectedVersion?.ToString());
                        else
                            serilogLogger.Warning("Envelope from topic {Topic} with type {Type} and event {Event} and with version {ReceivedVersion} is lower than expected {ExpectedVersion}", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), versionEx.ReceivedVersion?.ToString(), versionEx.ExpectedVersion?.ToString());

                        shouldWriteExceptionToFailbox = false;
                    }
                    else
                    {
                        serilogLogger.Information(relevantException, "Error while consuming envelope from topic {Topic} with type {Type} and event {Event} threw an exception", envelope.Topic, envelope.TypeName, envelope.Type.ToString());
                    }
                }
                else if (relevantException.IsCancel())
                {
                    serilogLogger.Information(relevantException, "Consumer cancelled operation");
                }
                else
                {
                    serilogLogger.Information(relevantException, "Unexpected error while consuming envelope from topic {Topic} with type {Type} and event {Event} threw an exception", envelope.Topic, envelope.TypeName, envelope.Type.ToString());
                }

                if (shouldWriteExceptionToFailbox)
                {
                    bool written = false;
                    // A fresh scope gives the failbox service its own scoped dependencies, and the
                    // correlation id is set on that scope's provider. CancellationToken.None keeps
                    // the write going even when the job's token has been cancelled by a timeout or
                    // by shutdown.
                    using (var scope = _serviceProvider.CreateScope())
                    {
                        var failboxService = scope.ServiceProvider.GetService<IFailboxService>();
                        scope.ServiceProvider.GetService<IXCorrelationIdProvider>()!.SetCorrelationId(correlationId);
                        if (await failboxService!.AddAsync(ex, envelope, CancellationToken.None))
                        {
                            await failboxService.CommitAsync(CancellationToken.None);
                            written = true;
                        }
                    }

                    // When AddAsync returns false, the offset is left uncommitted.
                    if (written)
                        consumer?.Commit(envelope);
                }
                else
                {
                    // version mismatches are not retried, so the offset is settled here
                    consumer?.Commit(envelope);
                }
            }

            // Handling time in milliseconds is recorded for successful and unordered-failed jobs;
            // ordered failures leave through the rethrow above and are not timed.
            _metricsManager.Increase(_consumeHandleTime, sw.Elapsed.TotalMilliseconds);
            _metricsManager.Increase(_consumeHandleTopicsTime, sw.Elapsed.TotalMilliseconds, envelope.Topic);
        }
    }
}
