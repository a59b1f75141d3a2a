namespace Weltetor.Wildcat.Shared.MongoDb.Services;

/// <summary>
/// Marker: MongoDbModule registers every class that implements it, per lifetime scope, as its
/// interfaces.
/// </summary>
public interface IMongoDbService
{
}
