/*
 * Syncable item whose related syncable items are fetched later through a service scope, and which
 * reports their type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

public interface ILazyLoadedArchivable : IMongoDbSyncable
{
    Task<IEnumerable<IMongoDbSyncable>?> GetLazyLoadedAsync(IServiceScope serviceScope, CancellationToken cancellationToken);
    Type GetLazyLoadedType();
}
