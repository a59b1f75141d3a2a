using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.Warmup.Steps;

/// <summary>
/// Warms the MongoDB client: connection acquisition and driver setup, plus one
/// round trip to verify the endpoint is actually reachable. Does nothing when
/// no MongoDB manager is registered.
/// </summary>
public sealed class MongoDbWarmupStep : IWarmupStep
{
    /// <summary>
    /// Step names appear in the recorded results, so renaming one changes what reports show.
    /// </summary>
    public const string StepName = "MongoDb";

    public string Name => StepName;

    public async Task RunAsync(IServiceProvider services, CancellationToken cancellationToken)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        // A missing manager means this service does not use MongoDB; the step then counts as done,
        // not as failed.
        var manager = services.GetService<IMongoDbManager>();
        if (manager is null)
        {
            return;
        }

        // The connection is disposed when the method returns, which hands it back rather than
        // holding it for the life of the process.
        using var connection = await manager
            .OpenConnectionAsync(cancellationToken)
            .ConfigureAwait(false);

        // Opening a connection alone may not contact the server; the ping forces a real round
        // trip, so an unreachable endpoint fails here.
        await connection.Database
            .RunCommandAsync<BsonDocument>(new BsonDocument("ping", 1), cancellationToken: cancellationToken)
            .ConfigureAwait(false);
    }
}
