/*
 * Carries per-method settings for background worker jobs: the queue name, the retry count and
 * whether concurrent runs are blocked. Each constructor that takes a queue name chains down to the
 * single-argument one, so the name is validated exactly once.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;

[AttributeUsage(AttributeTargets.Method)]
public class BackgroundWorkerOptionsAttribute : Attribute
{
    public string QueueName { get; }
    public int RetryAttempts { get; }
    public bool DisallowConcurrentExecution { get; }

    public BackgroundWorkerOptionsAttribute()
    {
        // This default queue name skips the validity check. RetryAttempts stays 0 and
        // DisallowConcurrentExecution stays false.
        QueueName = "default";
    }

    public BackgroundWorkerOptionsAttribute(string queueName)
    {
        // Attribute constructors run when the attribute is read through reflection, so an invalid
        // name raises ArgumentException at that point, not at compile time.
        if (!BackgroundWorkerQueues.IsValid(queueName))
            throw new ArgumentException("Invalid queue name: " + queueName);
        QueueName = queueName;
        RetryAttempts = 0;
    }

    public BackgroundWorkerOptionsAttribute(string queueName, int retryAttempts) : this(queueName)
    {
        RetryAttempts = retryAttempts;
    }

    public BackgroundWorkerOptionsAttribute(string queueName, int retryAttempts, bool disallowConcurrentExecution) : this(queueName, retryAttempts)
    {
        DisallowConcurrentExecution = disallowConcurrentExecution;
    }
}
