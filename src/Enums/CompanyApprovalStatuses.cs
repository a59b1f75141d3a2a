/*
 * None (0) is the default, ahead of Pending 1, Approved 2 and Rejected 3.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CompanyApprovalStatuses
{
  None = 0,
  Pending = 1,
  Approved = 2,
  Rejected = 3
}
