/*
 * Chooses which cache interceptor, if any, a proxied method gets, based on the types named in its
 * CacheableMethodAttribute. Methods without the attribute get no interceptors. Methods with it
 * must match one of four kinds, or an exception is thrown.
 */
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models;
using Castle.DynamicProxy;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

/// <summary>
/// Selects the interceptors to be applied to a method
/// </summary>
public class InterceptorSelector : IInterceptorSelector
{
    /// <inheritdoc />
    public IInterceptor[] SelectInterceptors(Type type, MethodInfo method, IInterceptor[] interceptors)
    {
        var interceptorsToApply = Array.Empty<IInterceptor>();
        // The method is looked up on the target type by name and parameter types, so the attribute
        // is read from that type's own declaration.
        var methodInfo = type.GetRuntimeMethod(method.Name, method.GetParameters().Select(p => p.ParameterType).ToArray());
        var cacheAttribute = methodInfo?.GetCustomAttribute<CacheableMethodAttribute>();

        if (cacheAttribute is null)
            return interceptorsToApply;

        // The checks run in order and the first match wins. For example, an IEntity output goes to
        // EntityInterceptor even if its cached type also implements ICacheableDto.
        if (cacheAttribute.OutputType.GetInterfaces().Contains(typeof(IEntity)))
            interceptorsToApply = interceptors.OfType<EntityInterceptor>().ToArray();
        else if (cacheAttribute.OutputType.IsGenericType &&
                 cacheAttribute.OutputType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            interceptorsToApply = interceptors.OfType<DictionaryInterceptor>().ToArray();
        else if (cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
            interceptorsToApply = interceptors.OfType<CacheableDtoInterceptor>().ToArray();
        else if (cacheAttribute.CachedType.IsGenericType &&
                 cacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>))
            interceptorsToApply = interceptors.OfType<ListInterceptor>().ToArray();

        // This is reached either when none of the four rules matched, or when the matched
        // interceptor kind is not among the supplied interceptors.
        if (interceptorsToApply.Length == 0)
            throw new InvalidOperationException("No interceptors found for the method.");

        return interceptorsToApply;
    }
}
