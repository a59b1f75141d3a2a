/*
 * PDF text styles; Normal is zero, and the enum has no Flags attribute, so its values are
 * sequential rather than combinable bits.
 */
namespace Weltetor.Wildcat.Shared.Services.PDF;

public enum Styles
{
    Normal,
    Bold,
    Italic,
    StrikeThru,
    Underline
}
