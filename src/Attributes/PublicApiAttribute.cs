/*
 * Data-less marker attribute, allowed once per class or method.
 */
namespace Weltetor.Wildcat.Shared.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
public sealed class PublicApiAttribute : Attribute
{
    public PublicApiAttribute() { }
}
