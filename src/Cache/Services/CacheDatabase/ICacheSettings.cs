/*
 * Exposes one Newtonsoft.Json settings object for cache serialization.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheSettings
{
    JsonSerializerSettings CacheSerializerSettings { get; }
}
