/*
 * Wraps another IPinPermission and forwards reads of PinOverride and OutletId to it on every
 * access, keeping no state of its own.
 */
using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Models.Permissions.Wrappers;

public class PinPermissionWrapper : IPinPermission
{
    private readonly IPinPermission _inner;

    public PinPermissionWrapper(IPinPermission inner)
    {
        _inner = inner;
    }
    public string PinOverride => _inner.PinOverride;
    public Guid OutletId => _inner.OutletId;
}
