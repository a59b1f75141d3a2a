/*
 * Base envelope for stored values, holding a version string and a type name.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public abstract class RedisBaseContainer
{
    public string Version { get; set; }
    public string Type { get; set; }
}
