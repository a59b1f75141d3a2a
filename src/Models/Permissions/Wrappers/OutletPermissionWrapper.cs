/*
 * Wraps another IOutletPermission and reads OutletId from it on every access, so it reports the
 * inner object's current value.
 */
using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Models.Permissions.Wrappers;

public class OutletPermissionWrapper : IOutletPermission
{
    private readonly IOutletPermission _inner;

    public OutletPermissionWrapper(IOutletPermission inner)
    {
        _inner = inner;
    }
    public Guid OutletId => _inner.OutletId;
}
