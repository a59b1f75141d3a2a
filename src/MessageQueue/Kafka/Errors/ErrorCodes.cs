/*
 * Kafka error codes; the default value zero is None, followed by three failure kinds.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Errors;

public enum ErrorCodes
{
    None = 0,
    NoObjectsProvided,
    InvalidTopic,
    MixedObjectTypes
}
