using System;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Dtos;

/// <summary>
///     <see cref="IDto" /> transported as part of a Redis cache entry. The database attributes of the DTO type are used
///     to determine the cache time to live and the version of the DTO.
/// </summary>
public interface ICacheableDto : IVersionableDto
{
    /// <summary>
    ///     Gets the time to live used when transporting the <see cref="IDto" /> in the Redis cache.
    /// </summary>
    /// <returns>
    ///     A <see cref="TimeSpan" />.
    /// </returns>
    TimeSpan GetCacheTtl()
    {
        // Without a Redis attribute the result is TimeSpan.Zero, which means no time to live.
        return GetType().GetDatabaseAttributeByType(DatabaseType.Redis)?.GetTimeToLive() ?? TimeSpan.Zero;
    }

    Version GetDtoVersion(DatabaseType databaseType)
    {
        // Without an attribute for that database the version defaults to 1.0.
        return GetType().GetDatabaseAttributeByType(databaseType)?.GetVersion() ?? new Version(1, 0);
    }
}
