/*
 * Horizontal alignment for PDF content; Left is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Services.PDF;

public enum Alignment
{
    Left,
    Center,
    Right
}
