using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Cache.Services.Models;
using Weltetor.Wildcat.Shared.Cache.Services.ResponseCache;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Services;
using MediatR;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.BehaviorHandlers.RequestCache;

/// <summary>
/// Answers a request marked with <see cref="RequestCacheAttribute"/> from the cache and stores the
/// handler's response when it is an <see cref="ICacheableResponse"/>. A request that carries its own
/// key (<see cref="ICacheableKeyRequest"/>) is stored under RequestCache:Key:{request type}:{key}; any
/// other under RequestCache:Request:{request type}:{hash of the request}, the keys the invalidation
/// handlers delete.
/// </summary>
public class HandlerResponseCacheBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : notnull
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ITypeService _typeService;

    public HandlerResponseCacheBehavior(ICacheDatabase cacheDatabase, ITypeService typeService)
    {
        _cacheDatabase = cacheDatabase;
        _typeService = typeService;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        var requestCache = typeof(TRequest).GetCustomAttribute<RequestCacheAttribute>();
        if (requestCache is null || !typeof(ICacheableResponse).IsAssignableFrom(typeof(TResponse)))
        {
            return await next();
        }

        var key = GetCacheKey(request);
        if (await _cacheDatabase.GetRequestResponseAsync(false, key, _typeService) is TResponse cached)
        {
            return cached;
        }

        var response = await next();
        if (response is ICacheableResponse cacheableResponse)
        {
            await _cacheDatabase.SetRequestResponseAsync(key, cacheableResponse, requestCache.Ttl, true);
        }

        return response;
    }

    internal static string GetCacheKey(TRequest request)
    {
        var requestType = typeof(TRequest).FullName;
        if (request is ICacheableKeyRequest keyRequest)
        {
            return string.Format(Constants.RequestCacheKeyTemplate, $"{requestType}:{keyRequest.CacheKey.SanitizeCacheKey()}");
        }

        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
        return string.Format(Constants.RequestCacheTemplate, $"{requestType}:{Convert.ToHexString(hash)}");
    }
}
