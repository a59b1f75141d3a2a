/*
 * Reservation payment kinds; None, value zero, is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
    public enum ReservationPaymentKinds
    {
        None,
        Deposit,
        PackagePrepayment
    }
}
