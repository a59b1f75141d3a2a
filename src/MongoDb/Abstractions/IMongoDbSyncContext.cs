/*
 * Read-only view of one synchronization pass: its connection, start time, sync flags, Nth and
 * Total counters, and target archive model type, plus a writable UserData slot.
 */
using Weltetor.Wildcat.Shared.MongoDb.Migrations;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface IMongoDbSyncContext
{
    public IMongoDbConnection Connection { get; }

    public DateTime StartTime { get; }

    public MongoDbSyncFlags SyncFlags { get; }

    public long Nth { get; }

    public long Total { get; }

    public object? UserData { get; set; }

    public Type ArchiveModelType { get; }
}
