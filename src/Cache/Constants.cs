/*
 * Holds cache key names; each template takes one value through its {0} placeholder.
 */
namespace Weltetor.Wildcat.Shared.Cache;

public class Constants
{
    public const string RequestCacheTemplate = "RequestCache:Request:{0}";
    public const string RequestCacheKeyTemplate = "RequestCache:Key:{0}";
    public const string MasterCacheKeysKey = "MasterCacheKeys";
}
