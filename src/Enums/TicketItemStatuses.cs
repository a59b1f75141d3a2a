/*
 * Explicit values from 0 to 5, with Pending 0 as the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketItemStatuses
{
  Pending = 0,
  PendingAccept = 1,
  Preparing = 2,
  Ready = 3,
  Closed = 4,
  Canceled = 5
}
