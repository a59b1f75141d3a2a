/*
 * Same shape as the cache entity marker: it can repeat per class and copies the types into a list,
 * which is empty when null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weltetor.Wildcat.Shared.Attributes.Cache;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class AttachedCacheKeyEntityAttribute([NotNull] params Type[] attachedEntities) : Attribute
{
    public List<Type> AttachedEntities { get; } = attachedEntities != null ? attachedEntities.ToList() : [];
}
