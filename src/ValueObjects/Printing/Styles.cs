/*
 * Print text styles, separate from the PDF Styles enum of the same name.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

public enum Styles
{
    Normal,
    Bold,
    Italic
}
