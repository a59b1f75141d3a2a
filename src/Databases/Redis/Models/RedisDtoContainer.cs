/*
 * Wraps a cacheable DTO with its Redis version and runtime type name. A null DTO gets version
 * "0.0" and an empty type name.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public class RedisDtoContainer<T> : RedisBaseContainer where T : ICacheableDto
{
    public RedisDtoContainer()
    { }

    public RedisDtoContainer(T dto)
    {
        Version = dto?.GetDtoVersion(DatabaseType.Redis)?.ToString() ?? "0.0";
        Data = dto!;
        Type = dto?.GetType()?.Name ?? string.Empty;
    }
    public T Data { get; set; }

    public Version GetVersion()
    {
        return new Version(Version ?? "0.0");
    }
}
