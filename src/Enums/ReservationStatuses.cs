/*
 * Reservation statuses, numbered 0 to 10 in declaration order. Pending is the default, and
 * inserting a member renumbers every later one.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weltetor.Wildcat.Shared.Enums
{
    [SuppressMessage("Naming", "CA1720:Identifier contains type name")]
    public enum ReservationStatuses
    {
        Pending,
        Confirmed,
        Seated,
        Completed,
        Cancelled,
        NoShow,
        PendingReview,
        WaitingForTime,
        Expired,
        Inquiry,
        Arrived
    }
}
