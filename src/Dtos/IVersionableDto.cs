using System;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Dtos;

/// <summary>
///     <see cref="IDto" /> transported as part of a cache entry. The database attributes of the DTO type are used to
///     determine
///     the version of the DTO.
/// </summary>
public interface IVersionableDto : IDto
{
    /// <summary>
    ///     Gets the version of the <see cref="IVersionableDto" />.
    /// </summary>
    /// <returns>
    ///     A <see cref="Version" />.
    /// </returns>
    Version GetDtoVersion()
    {
        // Uses the highest version across all of the type's database attributes.
        return GetType().GetHighestDatabaseVersion();
    }
}
