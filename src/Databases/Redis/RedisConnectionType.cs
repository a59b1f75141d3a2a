namespace Weltetor.Wildcat.Shared.Databases.Redis
{
  /// <summary>
  /// These values are fixed explicitly, so stored or configured numbers keep their meaning if the
  /// members are reordered.
  /// </summary>
  public enum RedisConnectionType
  {
    // ReSharper disable once MemberHidesStaticFromOuterClass
    Service = 0,
    Cache = 1,
    BackgroundWorker = 2
  }
}
