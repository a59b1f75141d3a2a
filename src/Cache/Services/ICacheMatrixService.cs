/*
 * Read-only maps from a type to a set of related types, or to arrays of key fetchers and archive
 * key fetchers.
 */
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public interface ICacheMatrixService
{
    IReadOnlyDictionary<Type, HashSet<Type>> MasterCacheMatrix { get; }

    IReadOnlyDictionary<Type, HashSet<Type>> CacheMatrix { get; }

    IReadOnlyDictionary<Type, ICacheKeyFetcher[]> KeyFetcherMatrix { get; }
    IReadOnlyDictionary<Type, IArchiveCacheKeyFetcher[]> ArchiveKeyFetcherMatrix { get; }
}
