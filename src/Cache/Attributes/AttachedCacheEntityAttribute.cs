/*
 * Marks a class with attached entity types. It can be applied more than once, and a null array
 * gives an empty list.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weltetor.Wildcat.Shared.Cache.Attributes;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class AttachedCacheEntityAttribute(
    [NotNull] params Type[] attachedEntities)
    : Attribute
{
    public List<Type> AttachedEntities { get; } = attachedEntities?.ToList() ?? [];
}
