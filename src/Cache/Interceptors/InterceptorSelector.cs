/*
 * Chooses which caching interceptor, if any, runs for each proxied method, judged from the
 * CacheableMethodAttribute on the proxied type's method. The choice is computed once per type and
 * method pair and kept in a static cache.
 */
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models;
using Castle.DynamicProxy;
using System.Collections.Concurrent;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

public class InterceptorSelector : IInterceptorSelector
{
    private static readonly ConcurrentDictionary<(Type Type, MethodInfo Method), Type[]> _interceptorTypeCache = new();

    public IInterceptor[] SelectInterceptors(Type type, MethodInfo method, IInterceptor[] interceptors)
    {
        var selectedTypes = _interceptorTypeCache.GetOrAdd((type, method), key =>
            ResolveInterceptorTypes(key.Type, key.Method));

        if (selectedTypes.Length == 0)
        {
            return [];
        }

        // Matching is by exact runtime type, so a subclass of a chosen interceptor is dropped.
        return interceptors.Where(i => selectedTypes.Contains(i.GetType())).ToArray();
    }

    private static Type[] ResolveInterceptorTypes(Type type, MethodInfo method)
    {
        // Finds the method on the proxied type by name and parameter types, so an attribute on the
        // implementing class is seen.
        var runtimeMethod = type.GetRuntimeMethod(method.Name, method.GetParameters().Select(p => p.ParameterType).ToArray());
        var cacheAttribute = runtimeMethod?.GetCustomAttribute<CacheableMethodAttribute>();

        if (cacheAttribute == null)
        {
            return [];
        }

        // The first matching rule wins. For example, an IEntity output selects EntityInterceptor
        // even when its cached type would also suit CacheableDtoInterceptor.
        if (cacheAttribute.OutputType.GetInterfaces().Contains(typeof(IEntity)))
        {
            return [typeof(EntityInterceptor)];
        }
        if (cacheAttribute.OutputType.IsGenericType &&
            cacheAttribute.OutputType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            return [typeof(DictionaryInterceptor)];
        }
        if (cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
        {
            return [typeof(CacheableDtoInterceptor)];
        }
        if (cacheAttribute.CachedType.IsGenericType)
        {
            if (cacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>) ||
                cacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(IReadOnlyList<>))
            {
                return [typeof(ListInterceptor)];
            }
        }
        // GetOrAdd stores nothing when this throws, so the exception recurs on every selection for
        // that method.
        throw new InvalidOperationException("No interceptors found for the method.");
    }
}
