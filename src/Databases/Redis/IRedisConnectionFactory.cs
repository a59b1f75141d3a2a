/*
 * Disposable factory that builds an IRedisConnection from a RedisConnectionOptions value.
 */
namespace Weltetor.Wildcat.Shared.Databases.Redis;

public interface IRedisConnectionFactory : IDisposable
{
  #region Methods

  IRedisConnection CreateConnection(RedisConnectionOptions redisConnectionOptions);

  #endregion
}
