/*
 * Exception type for the MongoDB layer that carries only a message.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Exceptions;

public class MongoDbException : Exception
{
    public MongoDbException(string message)
        : base(message)
    {
    }
}
