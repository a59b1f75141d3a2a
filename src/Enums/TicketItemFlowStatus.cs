/*
 * Pending is 0 and therefore the default, then Current 1 and Completed 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum TicketItemFlowStatus
{
  Pending = 0,
  Current = 1,
  Completed = 2,
}
