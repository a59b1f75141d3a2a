/*
 * Exception is -1; the values 0 to 2 rise from not persisted, through possibly persisted, to
 * persisted.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public enum MessageQueueDeliveryStatus
{
    Exception = -1,
    NotPersisted = 0,
    PossiblyPersisted = 1,
    Persisted = 2
}
