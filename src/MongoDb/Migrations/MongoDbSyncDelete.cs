/*
 * Names an archive model to delete during a sync by Id and type; the second constructor takes the
 * runtime type from GetType, not the declared type.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

public class MongoDbSyncDelete : IMongoDbSyncable
{
    public MongoDbSyncDelete(Guid id, Type type)
    {
        Id = id;
        Type = type;
    }

    public MongoDbSyncDelete(IArchiveModel archiveModel)
    {
        Id = archiveModel.Id;
        Type = archiveModel.GetType();
    }

    public Guid Id { get; }

    public Type Type { get; }
}
