/*
 * Reservation sources; Widget, declared first, is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationSources
    {
        Widget,
        WeltetorGuest,
        Backoffice,
        Pos,
        Waitlist,
        Partner
    }
}
