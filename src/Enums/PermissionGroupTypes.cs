/*
 * OutletUser is 0 and therefore the default; TenantUser is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PermissionGroupTypes
{
  OutletUser = 0,
  TenantUser = 1
}
