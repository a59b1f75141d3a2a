/*
 * Supplies the Json.NET serializer settings applied to cached values.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheSettings
{
    JsonSerializerSettings CacheSerializerSettings { get; }
}
