/*
 * Outlet permission that can also carry an optional PIN override.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

public interface IPinPermission : IOutletPermission
{
    public string? PinOverride { get; }
}
