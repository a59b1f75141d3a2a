/*
 * Awaitable produce result with a done flag, a processed count and an optional exception.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueResult
{
    Task WaitForCompletion(CancellationToken cancellationToken);
    bool IsDone { get; }
    long MessagesProcessed { get; }
    Exception? Exception { get; }
}
