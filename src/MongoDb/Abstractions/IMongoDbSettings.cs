/*
 * MongoDB settings: connection string, watcher and syncer channel capacities, syncer commit size
 * and full policy, optional database name override, and watched collections.
 */
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbSettings
{
	string ConnectionString { get; }
	int WatcherBoundedChannelMaxCapacity { get; }
	int SyncerBoundedChannelMaxCapacity { get; }
	int SyncerCommitSize { get; }
	SyncerFullPolicy SyncerPolicy { get; }
	string? DatabaseNameOverride { get; }

	IEnumerable<string> GetWatchCollections();
}
