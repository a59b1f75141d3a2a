/*
 * Value object contract with one member, CopyOf, which returns an object.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public interface IValueObject
{
    public object CopyOf();
}
