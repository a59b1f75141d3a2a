/*
 * Marker attribute with no members, usable on classes and properties.
 */
namespace Weltetor.Wildcat.Shared;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class ErrorCode
    : Attribute
{
}
