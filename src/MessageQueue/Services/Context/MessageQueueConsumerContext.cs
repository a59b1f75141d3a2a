/*
 * Holds the state shared between one consumer thread and the worker tasks it starts. The thread
 * writes consumed jobs into a bounded channel that any number of workers read. Before starting a
 * worker it calls CheckShouldCreateNewTask, and each worker calls TaskFinished when done, which
 * keeps the running-task count in step. Pressure is a separate clamped counter, and each change to
 * either counter is pushed as a gauge labelled with QueueName.
 */
using System.Threading.Channels;
using Weltetor.Wildcat.Shared.Metrics;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services.Context;

/// <summary>
/// State of one consumer thread: its topics, the bounded channel its worker tasks read from, the
/// count of running worker tasks ("consumer_tasks" gauge) and the channel pressure
/// ("consumer_pressure" gauge, -1000 healthy to 1000 saturated).
/// </summary>
public class MessageQueueConsumerContext : IMessageQueueConsumerContext, IDisposable
{
    private const int _defaultQueueSize = 100;
    private const long _maxPressure = 1000;

    private readonly Channel<ConsumeJobContext> _channel;
    private readonly IMetricsManager _metricsManager;
    private IReadOnlyCollection<ITopic>? _knownTopics;
    private long _currentTasks;
    private long _pressure;

    public MessageQueueConsumerContext(IReadOnlyCollection<AssignPartition> consumeTopics, CancellationToken cancellationToken, Thread consumerThread,
        int maxTasks, int maxConsumerQueue, IMetricsManager metricsManager, IReadOnlyCollection<ITopic> knownTopics)
    {
        ConsumeTopics = consumeTopics;
        CancellationToken = cancellationToken;
        ConsumerThread = consumerThread;
        MaxTasks = maxTasks;
        // Topic names are made distinct, so partitions of topics [a, a, b] give "a,b" as the
        // metrics label.
        QueueName = string.Join(",", consumeTopics.Select(i => i.Topic).Distinct());
        _metricsManager = metricsManager;
        _knownTopics = knownTopics;
        // A size of zero or less falls back to 100. When the channel is full, writes wait, which
        // holds back the consumer thread; only that one thread may write.
        _channel = Channel.CreateBounded<ConsumeJobContext>(new BoundedChannelOptions(maxConsumerQueue > 0 ? maxConsumerQueue : _defaultQueueSize)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleWriter = true,
            SingleReader = false
        });
    }

    public IReadOnlyCollection<AssignPartition> ConsumeTopics { get; }

    public CancellationToken CancellationToken { get; }

    public Thread ConsumerThread { get; }

    public long CurrentTasks => Interlocked.Read(ref _currentTasks);

    public long MaxTasks { get; }

    public string QueueName { get; }

    public long Pressure => Interlocked.Read(ref _pressure);

    public Channel<ConsumeJobContext> GetChannel() => _channel;

    /// <summary>
    /// Hands the topic snapshot taken at start over once; later calls get null.
    /// </summary>
    public IReadOnlyCollection<ITopic>? TakeKnownTopics() => Interlocked.Exchange(ref _knownTopics, null);

    /// <summary>
    /// Reserves a worker task when none runs, or when jobs wait and fewer than MaxTasks run.
    /// </summary>
    public bool CheckShouldCreateNewTask()
    {
        while (true)
        {
            var current = Interlocked.Read(ref _currentTasks);
            // A backlog count that the reader cannot report counts as none.
            var backlog = _channel.Reader.CanCount ? _channel.Reader.Count : 0;
            // Example with MaxTasks 4: two running and three waiting reserves a third; two running
            // and none waiting does not; none running always reserves one.
            if (current > 0 && (current >= MaxTasks || backlog == 0))
                return false;

            // The swap fails if another thread changed the count first, and the loop then
            // re-reads.
            if (Interlocked.CompareExchange(ref _currentTasks, current + 1, current) == current)
            {
                _metricsManager?.Set("consumer_tasks", current + 1, QueueName);
                return true;
            }
        }
    }

    public void TaskFinished()
    {
        var current = Interlocked.Decrement(ref _currentTasks);
        _metricsManager?.Set("consumer_tasks", current, QueueName);
    }

    public void IncreasePressure() => MovePressure(1);

    public void DecreasePressure() => MovePressure(-1);

    public void Dispose()
    {
        // Readers still drain queued jobs before the channel reports completion.
        _channel.Writer.TryComplete();
    }

    private void MovePressure(long step)
    {
        while (true)
        {
            var current = Interlocked.Read(ref _pressure);
            // Example: at 1000, IncreasePressure leaves the value at 1000.
            var next = Math.Clamp(current + step, -_maxPressure, _maxPressure);
            if (Interlocked.CompareExchange(ref _pressure, next, current) == current)
            {
                _metricsManager?.Set("consumer_pressure", next, QueueName);
                return;
            }
        }
    }
}
