/*
 * Six ticket statuses numbered 0 to 5; the default is Pending.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketStatuses
{
    Pending,
    PendingAccept,
    Preparing,
    Ready,
    Closed,
    Canceled
}
