namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Server error codes the layer reacts to.
/// </summary>
public static class MongoDbErrorCodes
{
    public const int TransactionTooLarge = 257;
}
