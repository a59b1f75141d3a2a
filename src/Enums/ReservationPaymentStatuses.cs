/*
 * Reservation payment statuses; AwaitingPayment is zero, so it is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationPaymentStatuses
    {
        AwaitingPayment,
        Paid,
        Refunded,
        PartiallyRefunded,
        Kept
    }
}
