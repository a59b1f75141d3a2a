/*
 * Print text widths; SingleWidth is the zero default.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

public enum Widths
{
    SingleWidth,
    DoubleWidth
}
