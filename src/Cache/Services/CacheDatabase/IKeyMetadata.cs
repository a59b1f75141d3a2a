/*
 * Describes a cache key by short and full name, reads its type and expiry, sets expiry and deletes
 * it.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface IKeyMetadata
{
    string Name { get; }
    
    string FullName { get; }

    Task<CacheKeyTypes> GetTypeAsync();

    Task<DateTime?> GetExpiryTimeAsync();
    
    Task SetExpireTimeAsync(TimeSpan? timeSpan);

    Task DeleteAsync();
}
