/*
 * Carries the state passed through a sync of one archive model collection: connection, typed
 * collection, start time, flags and progress counters.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

public class MongoDbSyncContext<T> : IMongoDbSyncContext where T : IArchiveModel
{
    internal MongoDbSyncContext(IMongoDbConnection connection, IMongoDbCollection<T> collection, DateTime startTime, MongoDbSyncFlags syncFlags)
    {
        Connection = connection;
        Collection = collection;
        StartTime = startTime;
        SyncFlags = syncFlags;
        Nth = 0;
        Total = 0;
        UserData = null;
    }

    public IMongoDbConnection Connection { get; }

    public IMongoDbCollection<T> Collection { get; }

    public DateTime StartTime { get; }

    public MongoDbSyncFlags SyncFlags { get; }

    public long Nth { get; private set; }

    public long Total { get; private set; }

    /// <summary>
    /// Free slot for the caller; nothing here reads it.
    /// </summary>
    public object UserData { get; set; }

    public Type ArchiveModelType => typeof(T);

    /// <summary>
    /// Overwrites both counters and returns this same instance, so a caller can update and pass it
    /// on in one expression.
    /// </summary>
    internal MongoDbSyncContext<T> Update(long nth, long total)
    {
        Nth = nth;
        Total = total;
        return this;
    }
}
