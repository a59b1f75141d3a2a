/*
 * Print text heights; SingleHeight is zero, and HalfHeight comes last with value two.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

public enum Heights
{
    SingleHeight,
    DoubleHeight,
    HalfHeight
}
