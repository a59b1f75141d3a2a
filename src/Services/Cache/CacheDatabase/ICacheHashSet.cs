/*
 * Describes one cached hash whose fields map string names to string values, and whose entries can
 * be enumerated asynchronously as key-value pairs. Typed helpers sit on top of field access: Guid
 * reading and generation, DTO and DTO-list storage with an optional version check, and counters
 * changed by a step. The raw-command group works on the hash as a whole, counting, reading,
 * clearing or bulk-adding fields.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheHashSet : IAsyncEnumerable<KeyValuePair<string, string>>
{
    Task<string> GetAsync(string key, CancellationToken cancellationToken = default);
    
    Task<Guid> GetGuidAsync(string key, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// versionCheck defaults to null, so a caller can read a DTO without supplying a version.
    /// </summary>
    Task<T> GetDtoAsync<T>(string key, Version versionCheck = null, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    Task<IEnumerable<T>> GetDtoListAsync<T>(string key, Version versionCheck = null, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    /// <summary>
    /// SetAsync accepts any object, and replaceIfExists decides whether an existing field is
    /// overwritten.
    /// </summary>
    Task SetAsync(string key, object data, bool replaceIfExists, CancellationToken cancellationToken = default);
    
    Task SetDtoAsync<T>(string key, T data, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    Task<int> SetDtoListAsync<T>(string key, IEnumerable<T> data, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    /// <summary>
    /// GenerateGuid and RegenerateGuid both return a Guid for the named field.
    /// </summary>
    Task<Guid> GenerateGuid(string key, CancellationToken cancellationToken = default);
    
    Task<Guid> RegenerateGuid(string key, CancellationToken cancellationToken = default);
    
    /* Redis raw command */
    
    Task<int> AddAsync(IEnumerable<KeyValuePair<string, object>> items, CancellationToken cancellationToken = default);
    
    Task<long> GetLengthAsync(CancellationToken cancellationToken = default);
    
    Task<IReadOnlyDictionary<string, string>> GetAllAsync(CancellationToken cancellationToken = default);
    
    Task ClearAsync(CancellationToken cancellationToken = default);
    
    Task RemoveAsync(string key, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// step is a long that defaults to 1, so IncrementAsync(key) moves the field by one and
    /// IncrementAsync(key, 5) moves it by five.
    /// </summary>
    Task<long> IncrementAsync(string key, long step = 1, CancellationToken cancellationToken = default);
    
    Task<long> DecrementAsync(string key, long step = 1, CancellationToken cancellationToken = default);

    Task<bool> IsExistAsync(string key, CancellationToken cancellationToken = default);
}
