/*
 * Table readiness states; Ready, value zero, is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum TableReadiness
    {
        Ready,
        NeedsReset
    }
}
