/*
 * Wraps another ITenantPermission and reads TenantId from it on every access, so it reports the
 * inner object's current value.
 */
using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Models.Permissions.Wrappers;

public class TenantPermissionWrapper : ITenantPermission
{
    private readonly ITenantPermission _inner;

    public TenantPermissionWrapper(ITenantPermission inner)
    {
        _inner = inner;
    }
    public Guid TenantId => _inner.TenantId;
}
