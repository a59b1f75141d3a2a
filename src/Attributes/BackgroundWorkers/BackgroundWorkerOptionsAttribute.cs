/*
 * Holds per-method background job settings: queue name, retry count and whether concurrent runs
 * are disallowed. The constructors chain from most arguments to fewest, so every overload except
 * the parameterless one runs the queue-name check first.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers;

namespace Weltetor.Wildcat.Shared.Attributes.BackgroundWorkers;

[AttributeUsage(AttributeTargets.Method)]
public class BackgroundWorkerOptionsAttribute : Attribute
{
    /// <summary>
    /// Sets the queue to "default" without the IsValid check. Retries stay 0 and
    /// DisallowConcurrentExecution stays false.
    /// </summary>
    public BackgroundWorkerOptionsAttribute()
    {
        QueueName = "default";
    }

    public BackgroundWorkerOptionsAttribute(
        string queueName)
    {
        // Attribute constructors run when the attribute is read by reflection, so an unknown name
        // throws ArgumentException at that lookup.
        if (!BackgroundWorkerQueues.IsValid(queueName))
        {
            throw new ArgumentException("Invalid queue name: " + queueName);
        }
            
        QueueName = queueName;
        RetryAttempts = 0;
    }

    public BackgroundWorkerOptionsAttribute(
        string queueName,
        int retryAttempts)
    :this(queueName)
    {
        RetryAttempts = retryAttempts;
    }
    
    public BackgroundWorkerOptionsAttribute(
        string queueName,
        int retryAttempts,
        bool disallowConcurrentExecution)
        :this(queueName, retryAttempts)
    {
        DisallowConcurrentExecution = disallowConcurrentExecution;
    }

    public string QueueName { get; }
    
    public int RetryAttempts { get; }
    
    public bool DisallowConcurrentExecution { get; }
}
