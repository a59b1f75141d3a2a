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
    /// Backpressure signal from -1000 (healthy) to 1000 (saturated): each failed write to the full
    /// channel raises it by one and each queued job lowers it by one.
    /// </summary>
    long Pressure { get; }
}
