/*
 * Reports which archive types it handles. It streams the cache keys for an updated message-queue
 * DTO.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Dtos;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public interface IArchiveCacheKeyFetcher
{
    IEnumerable<Type> GetArchiveTypes();
    IAsyncEnumerable<string> GetKeysForType(IMessageQueueDto updatedDto, CancellationToken cancellationToken = default);
}
