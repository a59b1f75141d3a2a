using System;
using System.Threading.Channels;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     Bounded queue of <see cref="DeferredDirectEventBatch" /> instances awaiting background dispatch.
/// </summary>
public class DeferredDirectEventQueue
{
    /// <summary>
    /// Volatile, because the worker sets the flag and request threads read it without a lock.
    /// </summary>
    private volatile bool _isAccepting;
    private readonly Channel<DeferredDirectEventBatch> _channel;

    public DeferredDirectEventQueue(IOptions<DirectEventDeferralOptions>? options)
    {
        // Missing options fall back to the default of 2048. A capacity of zero or less is raised
        // to 1.
        var capacity = Math.Max(1,
            options?.Value?.QueueCapacity ?? new DirectEventDeferralOptions().QueueCapacity);

        _channel = Channel.CreateBounded<DeferredDirectEventBatch>(new BoundedChannelOptions(capacity)
        {
            SingleReader = true,
            SingleWriter = false,
            FullMode = BoundedChannelFullMode.Wait,
        });
    }

    /// <summary>
    ///     Gets a value indicating whether the queue is currently accepting new batches. Dispatch is only deferred when the
    ///     background worker is running, otherwise batches would be stranded in the queue.
    /// </summary>
    public bool IsAccepting => _isAccepting;

    public ChannelReader<DeferredDirectEventBatch> Reader => _channel.Reader;

    public int Depth => _channel.Reader.Count;

    public void SetAccepting(bool isAccepting)
    {
        _isAccepting = isAccepting;
    }

    /// <summary>
    ///     Attempts to enqueue a batch for deferred dispatch.
    /// </summary>
    /// <param name="batch">The batch.</param>
    /// <returns>
    ///     False when the queue is not accepting batches or rejected the batch, in which case the caller should fall
    ///     back to inline dispatch.
    /// </returns>
    public bool TryEnqueue(DeferredDirectEventBatch batch)
    {
        // Short-circuits, so nothing is written while the queue is not accepting. A full or
        // completed channel also returns false.
        return _isAccepting && _channel.Writer.TryWrite(batch);
    }

    public void CompleteWriter()
    {
        // TryComplete makes repeated calls harmless.
        _channel.Writer.TryComplete();
    }
}
