using System.Collections.Concurrent;
using System.Threading.Channels;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Services.Context;

/// <summary>
/// One sequential lane per topic partition: jobs of a partition run one after another, in the order
/// written. A failed job is retried in its lane (the partition is parked) until it succeeds, so no
/// later job of that partition runs before it.
/// </summary>
public class OrderedPartitionDispatcher : IDisposable
{
    private static readonly TimeSpan _maxRetryDelay = TimeSpan.FromSeconds(30);

    private readonly int _capacity;
    private readonly Func<ConsumeJobContext, CancellationToken, Task> _handler;
    private readonly ILogger _logger;
    private readonly CancellationToken _cancellationToken;
    private readonly ConcurrentDictionary<(string Topic, int Partition), Lane> _lanes = new();

    public OrderedPartitionDispatcher(int capacity, Func<ConsumeJobContext, CancellationToken, Task> handler, ILogger logger, CancellationToken cancellationToken)
    {
        _capacity = Math.Max(1, capacity);
        _handler = handler;
        _logger = logger;
        _cancellationToken = cancellationToken;
    }

    /// <summary>
    /// Returns false when the partition's lane is full.
    /// </summary>
    public bool TryWrite(string topic, int partition, ConsumeJobContext job)
    {
        var lane = _lanes.GetOrAdd((topic, partition), _ => new Lane(this, topic, partition));
        return lane.Channel.Writer.TryWrite(job);
    }

    /// <summary>
    /// Drops the lane of a partition the consumer no longer owns; its queued jobs are not run.
    /// </summary>
    public void Revoke(string topic, int partition)
    {
        if (_lanes.TryRemove((topic, partition), out var lane))
            lane.Stop();
    }

    public void Dispose()
    {
        foreach (var key in _lanes.Keys.ToList())
            Revoke(key.Topic, key.Partition);
    }

    private sealed class Lane
    {
        private readonly OrderedPartitionDispatcher _owner;
        private readonly CancellationTokenSource _cancellationTokenSource;

        public Lane(OrderedPartitionDispatcher owner, string topic, int partition)
        {
            _owner = owner;
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(owner._cancellationToken);
            Channel = System.Threading.Channels.Channel.CreateBounded<ConsumeJobContext>(new BoundedChannelOptions(owner._capacity)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = true
            });
            _ = Task.Run(() => RunAsync(topic, partition, _cancellationTokenSource.Token));
        }

        public Channel<ConsumeJobContext> Channel { get; }

        public void Stop()
        {
            Channel.Writer.TryComplete();
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }

        private async Task RunAsync(string topic, int partition, CancellationToken cancellationToken)
        {
            try
            {
                await foreach (var job in Channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
                {
                    var failures = 0;
                    while (true)
                    {
                        try
                        {
                            await _owner._handler(job, cancellationToken).ConfigureAwait(false);
                            break;
                        }
                        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                        {
                            failures++;
                            var delay = TimeSpan.FromSeconds(Math.Min(Math.Pow(2, Math.Min(failures - 1, 10)), _maxRetryDelay.TotalSeconds));
                            _owner._logger.Warning(ex, "Ordered partition {Topic}/{Partition} parked, retrying in {RetryDelay} ({Failures} failures)", topic, partition, delay, failures);
                            await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested)
            {
                // The lane was revoked or the consumer stopped; its queued jobs are not run.
            }
        }
    }
}
