/*
 * Declares the cache store's operations: typed DTO reads and writes, list and hash structures
 * bound to a key, key metadata, deletion, cached request responses and plain string access. Most
 * operations come either as a plain and a Global pair or with an isGlobalKey flag, so the caller
 * picks one of two key scopes on every call. DTO reads pass a Version along with the key. DTO
 * writes take a nullable time to live and a replaceIfExists switch. The Dynamic accessors near the
 * end are synchronous and return dictionary, list or string-wrapper views rather than tasks.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Services.Cache.ResponseCache;
using System.Threading;

namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheDatabase
{
    /// <summary>
    /// Single DTO reads and writes require ICacheableDto, while the list accessors below need only
    /// IDto.
    /// </summary>
    Task<T> GetDtoAsync<T>(string key, Version validateVersion, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    Task<T> GetGlobalDtoAsync<T>(string key, Version validateVersion, CancellationToken cancellationToken = default)
        where T : ICacheableDto;

    /// <summary>
    /// A null timeToLive lets a call omit expiry, and replaceIfExists chooses between overwriting
    /// and keeping a key that already holds a value.
    /// </summary>
    Task<bool> SetDtoAsync<T>(string key, T dto, TimeSpan? timeToLive, bool replaceIfExists, CancellationToken cancellationToken = default)
        where T : ICacheableDto;
    
    Task<bool> SetGlobalDtoAsync<T>(string key, T dto, TimeSpan? timeToLive, bool replaceIfExists, CancellationToken cancellationToken = default)
        where T : ICacheableDto;

    /// <summary>
    /// List and hash accessors return structure objects tied to a key rather than values, and the
    /// time to live is given when the structure is obtained.
    /// </summary>
    Task<ICacheList<T>> DtoListGlobalAsync<T>(string key, TimeSpan? timeToLive, CancellationToken cancellationToken = default)
        where T : IDto;
    
    Task<ICacheList<T>> DtoListAsync<T>(string key, TimeSpan? timeToLive, CancellationToken cancellationToken = default)
        where T : IDto;

    Task<ICacheHashSet> HashSetAsync(string key, TimeSpan? timeToLive, CancellationToken cancellationToken = default);
    
    Task<ICacheHashSet> HashSetGlobalAsync(string key, TimeSpan? timeToLive, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Metadata, deletion and existence checks choose the scope through the isGlobalKey flag
    /// instead of a separate Global method.
    /// </summary>
    Task<IKeyMetadata> GetKeyMetadataAsync(string key, bool isGlobalKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// The bulk deletes differ in result width: the pattern and key-array forms return long, while
    /// the prefix form returns int.
    /// </summary>
    Task<long> DeleteByPattern(string pattern, bool isGlobalKey, CancellationToken cancellationToken = default);

    Task<int> DeleteByPrefix(string prefix, bool isGlobalKey, CancellationToken cancellationToken = default);

    Task<bool> DeleteByKey(string key, bool isGlobalKey, CancellationToken cancellationToken = default);

    Task<long> DeleteByKeys(string[] keys, bool isGlobalKey, CancellationToken cancellationToken = default);
    
    /* Cache Response */
    
    Task<ICacheableResponse> GetRequestResponseAsync(string key, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The response cache has no global form and uses the same time-to-live and replaceIfExists
    /// pattern as the DTO setters.
    /// </summary>
    Task<bool> SetRequestResponseAsync(string key, ICacheableResponse response, TimeSpan? timeToLive, bool replaceIfExists, CancellationToken cancellationToken = default);
    
    /* Dynamic */
    
    IDictionary<string, string> GetHashset(string key, TimeSpan? timeToLive);
    
    /// <summary>
    /// None of the four Dynamic accessors takes a cancellation token.
    /// </summary>
    IList<string> GetList(string key, TimeSpan? timeToLive);
    
    ICacheString GetString(string key, TimeSpan? timeToLive);
    
    ICacheString GetGlobalString(string key, TimeSpan? timeToLive);

    Task<bool> IsExistAsync(string key, bool isGlobalKey, CancellationToken cancellationToken = default);
}
