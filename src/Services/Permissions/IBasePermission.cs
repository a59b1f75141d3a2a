namespace Weltetor.Wildcat.Shared.Services.Permissions;

/// <summary>
/// Marker of a command whose permission is checked; ITenantPermission and IOutletPermission give its scope.
/// </summary>
public interface IBasePermission
{
}
