/*
 * Disposable Redis connection handle that exposes RootKey; whoever obtains one should dispose it.
 */
namespace Weltetor.Wildcat.Shared.Databases.Redis;

public interface IRedisConnection : IDisposable
{
  #region Properties

  string RootKey { get; }

  #endregion
}
