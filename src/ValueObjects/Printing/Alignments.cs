/*
 * Print line alignment; Left is zero, and Centred is the middle value.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

public enum Alignments
{
    Left,
    Centred,
    Right
}
