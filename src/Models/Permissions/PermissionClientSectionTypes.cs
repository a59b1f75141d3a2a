/*
 * Permission sections per client; CloudAdmin is zero and so the default.
 */
namespace Weltetor.Wildcat.Shared.Models.Permissions;

public enum PermissionClientSectionTypes
{
    CloudAdmin = 0,
    CloudTenantAdmin = 1,
    POS = 2,
    Ordermanager = 3,
    Express = 4,
    KDS = 5,
}
