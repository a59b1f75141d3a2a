/*
 * Opens MongoDB connections synchronously or asynchronously, hands out the model register and raw
 * client, and lets callers await migrations; it is disposable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbManager : IDisposable
{
    Task<IMongoDbConnection> OpenConnectionAsync(CancellationToken cancellationToken);

    IMongoDbConnection OpenConnection();

    IMongoDbModelRegister GetModelRegister();

    Task WaitForMigrationsAsync(CancellationToken cancellationToken);

    IMongoClient GetMongoClient();
}
