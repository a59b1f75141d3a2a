/*
 * Tells package lines from upsell lines; Package is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationCheckLineKinds
    {
        Package,
        Upsell
    }
}
