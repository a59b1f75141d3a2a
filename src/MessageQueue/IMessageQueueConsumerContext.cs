using System.Threading;

namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// ConsumeTopics is keyed by topic and partition, matching the PartitionRevoked event arguments.
/// </summary>
public interface IMessageQueueConsumerContext
{
    IReadOnlyCollection<AssignPartition> ConsumeTopics { get; }
    CancellationToken CancellationToken { get; }
    Thread ConsumerThread { get; }
    
    /// <summary>Number of currently executing tasks (consumer loop + processor loop iterations).</summary>
    long CurrentTasks { get; }
    
    /// <summary>Maximum allowed concurrent tasks.</summary>
    long MaxTasks { get; }
    
    /// <summary>Message queue name for logging.</summary>
    string QueueName { get; }
    
    /// <summary>
    /// Backpressure signal in 0..1 scale. 0 = empty queue (fast path), 1 = saturated (queue at capacity or CPU/memory limit caught up).
    /// Usually equal to CurrentTasks/MaxTasks, but inflates if CPU or memory limits are being approached even though task count hasn't maxed out yet.
    /// Poll batch loops check this against Settings:PollWaitThreshold (default 0.5f) to decide whether to sleep between batches.
    /// </summary>
    long Pressure { get; }
}
