/*
 * Gives a handle on one cache key, with its short and full names, and lets callers read its type
 * and expiry or change the expiry and delete the key. Type and expiry are fetched asynchronously
 * rather than held as properties.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface IKeyMetadata
{
    string Name { get; }
    
    string FullName { get; }
    
    Task<CacheKeyTypes> GetTypeAsync(CancellationToken cancellationToken = default);
    
    Task<DateTime?> GetExpiryTimeAsync(CancellationToken cancellationToken = default);
    
    Task SetExpireTimeAsync(TimeSpan? timeSpan, CancellationToken cancellationToken = default);
    
    Task DeleteAsync(CancellationToken cancellationToken = default);
}
