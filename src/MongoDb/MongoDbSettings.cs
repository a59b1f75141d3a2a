/*
 * A plain bindable settings bag; GetWatchCollections hands the list to IMongoDbSettings callers.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Bindable MongoDB settings (for example from the "MongoDb" configuration section).
/// </summary>
public class MongoDbSettings : IMongoDbSettings
{
    public string ConnectionString { get; set; }
    public int WatcherBoundedChannelMaxCapacity { get; set; }
    public int SyncerBoundedChannelMaxCapacity { get; set; }
    public int SyncerCommitSize { get; set; }
    public SyncerFullPolicy SyncerPolicy { get; set; }
    public string? DatabaseNameOverride { get; set; }
    /// <summary>
    /// Starts as an empty list, so GetWatchCollections yields nothing rather than null when binding
    /// leaves it unset.
    /// </summary>
    public List<string> WatchCollections { get; set; } = [];

    public IEnumerable<string> GetWatchCollections() => WatchCollections;
}
