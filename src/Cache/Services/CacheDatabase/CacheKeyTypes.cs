/*
 * None and Other share the value 0, so comparisons cannot tell them apart.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public enum CacheKeyTypes
{
    None = 0,

    Other = 0,

    String = 1,

    List = 2,

    HashSet = 3,

    HashString = 4,

    Set = 5,

    Json = 6
}
