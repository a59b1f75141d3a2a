/*
 * Plain exception that carries only a message.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class SlowConsumerException : Exception
{
    public SlowConsumerException(string message)
        : base(message)
    {
    }
}
