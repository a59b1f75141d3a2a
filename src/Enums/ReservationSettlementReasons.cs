/*
 * Reservation settlement reasons; NoShow, declared first, is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationSettlementReasons
    {
        NoShow,
        CancelledInsideWindow,
        CancelledOutsideWindow,
        Expired
    }
}
