/*
 * Data-less marker attribute for classes and properties.
 */
namespace Weltetor.Wildcat.Shared.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class ErrorCode: Attribute
{
}
