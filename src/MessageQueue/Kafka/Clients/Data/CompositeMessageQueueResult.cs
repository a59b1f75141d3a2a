namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients.Data;

/// <summary>
/// An <see cref="IMessageQueueResult"/> that aggregates the results of several batches
/// submitted independently to the same producer (e.g. per message type, where each batch
/// is routed to a different topic). It completes when every underlying batch completes and
/// exposes the first failure, so a cancellation request signals the whole of a caller's
/// publish rather than only the final batch.
/// </summary>
internal sealed class CompositeMessageQueueResult : IMessageQueueResult
{
    private readonly IReadOnlyCollection<IMessageQueueResult> _results;

    internal CompositeMessageQueueResult(IReadOnlyCollection<IMessageQueueResult> results)
    {
        _results = results;
    }

    /// <inheritdoc />
    public long MessagesProcessed => _results.Sum(result => result.MessagesProcessed);

    /// <inheritdoc />
    public bool IsDone => _results.All(result => result.IsDone);

    /// <inheritdoc />
    public Exception? Exception => _results.FirstOrDefault(result => result.Exception != null)?.Exception;

    /// <inheritdoc />
    public Task WaitForCompletion(CancellationToken cancellationToken)
    {
        // A failure in one batch does not cancel the wait on the others.
        return Task.WhenAll(_results.Select(result => result.WaitForCompletion(cancellationToken)));
    }
}
