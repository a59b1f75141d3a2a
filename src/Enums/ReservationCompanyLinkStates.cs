/*
 * Reservation company link states; None, value zero, is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationCompanyLinkStates
    {
        None,
        Verified,
        Assigned,
        Claimed
    }
}
