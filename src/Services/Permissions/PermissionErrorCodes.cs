/*
 * Holds fixed GUID error codes for permission failures, marked with the ErrorCode attribute; each
 * field is created once and never reassigned.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

[ErrorCode]
public static class PermissionErrorCodes
{
	public static readonly Guid NoPermissionForAction = new("9274b250-5698-4e4f-95c9-c56adf7933af");
	public static readonly Guid OutletIdDoesNotMatch = new("67d5d0c4-c05f-40c9-a44b-6f72c4338bb3");
	public static readonly Guid UserIsNotTenantUserForOutlet = new("04c977d9-9b33-45d3-8b1c-845da96e4e61");
}
