/*
 * Address, SSL flag and password that the factory turns into Redis configuration.
 */
namespace Weltetor.Wildcat.Shared.Databases.Redis;

public abstract class RedisConnectionOptions
{
    public string? Address { get; set; }

    public bool UseSSL { get; set; }

    public string? Password { get; set; }
}
