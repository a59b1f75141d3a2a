/*
 * Approval states with explicit values; None is zero, the default for an unset field.
 */
namespace Weltetor.Wildcat.Shared.Models.Companies;

public enum ApprovalStatuses
{
 	None = 0,
 	Pending = 1,
 	Approved = 2,
 	Rejected = 3,
}
