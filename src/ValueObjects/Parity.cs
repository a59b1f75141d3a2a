/*
 * Serial parity settings; None is the zero default.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public enum Parity
{
    None,
    Odd,
    Even,
    Mark,
    Space
}
