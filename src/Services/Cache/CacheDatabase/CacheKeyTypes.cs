/*
 * Classifies the kind of value stored under a cache key, with None set apart at -1 from Other at
 * 0.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public enum CacheKeyTypes
{
    None = -1,
    Other = 0,
    Primitive = 1,
    List = 2,
    Hash = 3
}
