namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
///     Represents errors that occurs during the use of mongo db.
/// </summary>
public class MongoDbException : Exception
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MongoDbException"/> class.
    /// </summary>
    /// <param name="msg">A message about the exception.</param>
    public MongoDbException(string msg)
        : base(msg)
    {
    }
}
