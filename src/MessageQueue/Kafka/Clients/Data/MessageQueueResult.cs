/*
 * Tracks one batch handed to the producer with a count of attempted messages that is safe across
 * threads, a completion flag and the exception recorded when the batch completes.
 * WaitForCompletion checks the flag every 10 ms until it is set or the token is cancelled.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients.Data;

public class MessageQueueResult : IMessageQueueResult
{
    private volatile bool _isDone;
    private long _count;

    internal MessageQueueResult(IMessageQueueBatch envelopes)
    {
        Envelopes = envelopes;
        _isDone = false;
        _count = 0;
    }

    public long MessagesProcessed => Interlocked.Read(ref _count);

    public bool IsDone => _isDone;

    public Exception? Exception { get; private set; }

    internal IMessageQueueBatch Envelopes { get; }

    public async Task WaitForCompletion(CancellationToken cancellationToken)
    {
        while (!_isDone)
        {
            await Task.Delay(10, cancellationToken);
        }
    }

    internal void Increment()
    {
        Interlocked.Increment(ref _count);
    }

    /// <summary>
    /// Only the first call records an exception, so a result that has completed cannot be marked
    /// failed later.
    /// </summary>
    internal void SetIsDone(Exception? exception)
    {
        if (_isDone)
        {
            return;
        }

        Exception = exception;
        _isDone = true;
    }
}
