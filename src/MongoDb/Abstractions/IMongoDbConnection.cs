using System;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Dtos;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// Connection with a session; dispose it to free the session.
/// </summary>
public interface IMongoDbConnection : IDisposable
{
    IMongoDatabase Database { get; }
    
    /// <summary>
    /// The async and sync forms give the same collection.
    /// </summary>
    Task<IMongoDbCollection<T>> GetCollectionAsync<T>(CancellationToken cancellationToken) where T: IArchiveModel;
    
    IMongoDbCollection<T> GetCollection<T>() where T : IArchiveModel;

    /// <summary>
    /// Untyped access by collection name as JSON.
    /// </summary>
    IMongoDbJson GetJson(string collectionName);
    
    Task<IMongoDBView<T>> GetViewAsync<T>(CancellationToken cancellationToken) where T : IDto;

    IMongoDBView<T> GetView<T>() where T : IDto;
    
    /// <summary>
    /// Starts an database session transaction
    /// </summary>
    /// <returns>True if a transaction was started by this call, False otherwise</returns>
    bool StartTransaction();

    /// <summary>
    /// Aborts a transaction
    /// </summary>
    /// <returns>True if a rollback was done</returns>
    bool AbortTransaction();

    /// <summary>
    /// Saves changes to the database
    /// </summary>
    Task SaveChangesAsync(CancellationToken cancellationToken);
}
