/*
 * None is 0, then the statuses are numbered 1 to 8 in two groups.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PreOrderStatuses
{
  None = 0,

  Created = 1,
  ApprovalPending = 2,
  Activated = 3,
  Started = 4,

  Waiting = 5,
  Pending = 6,
  Completed = 7,
  Rejected = 8
}
