namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

// ReSharper disable once InconsistentNaming
public interface IMongoDbSyncable
{
    /// <summary>
    /// Key used to match a record with its document in the database.
    /// </summary>
    Guid Id { get; }
}
