/*
 * Request cache key formats whose {0} is filled in per request, plus one fixed master key name.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public class CacheConstants
{
    public const string RequestCacheTemplate = "RequestCache:Request:{0}";
    public const string RequestCacheKeyTemplate = "RequestCache:Key:{0}";

    public const string MasterCacheKeysKey = "MasterCacheKeys";
}
