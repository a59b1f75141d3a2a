/*
 * Print output element kinds, text, new line, separator or image, with OutputText as zero.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

public enum OutputTypes
{
    OutputText,
    OutputNewLine,
    OutputSeparator,
    OutputImage
}
