/*
 * Bundles a permission check's outcome: optional user, tenant user and outlet, plus the user
 * provider result.
 */
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

public record PermissionCheckResult(PermissionUser? PermissionUser, PermissionTenantUser? TenantUser, PermissionOutlet? Outlet, UserProviderResult UserProviderResult)
{
}
