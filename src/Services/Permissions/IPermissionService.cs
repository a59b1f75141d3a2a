/*
 * Checks one or several permission ids against a permission-bearing command, with an error
 * message, and returns a PermissionCheckResult. Each overload has a twin that also takes an
 * earlier PermissionCheckResult as its first argument. Multi-id overloads take an anyPermission
 * switch, and GetPermissionUserAsync returns a result for the command alone.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

public interface IPermissionService
{
    public Task<PermissionCheckResult> CheckPermissionAsync(
        IBasePermission command,
        Guid permissionId,
        string errorMessage,
        CancellationToken cancellationToken);

    /// <summary>
    /// anyPermission is optional and comes after the cancellation token, so callers pass it after
    /// the token, either by position or by name; it defaults to false.
    /// </summary>
    public Task<PermissionCheckResult> CheckPermissionAsync(
        IBasePermission command,
        IEnumerable<Guid> permissionIds,
        string errorMessage,
        CancellationToken cancellationToken,
        bool anyPermission = false);

    public Task<PermissionCheckResult> CheckPermissionAsync(
        PermissionCheckResult permissionCheckResult,
        IBasePermission command,
        Guid permissionId,
        string errorMessage,
        CancellationToken cancellationToken);

    public Task<PermissionCheckResult> CheckPermissionAsync(
        PermissionCheckResult permissionCheckResult,
        IBasePermission command,
        IEnumerable<Guid> permissionIds,
        string errorMessage,
        CancellationToken cancellationToken,
        bool anyPermission = false);

    /// <summary>
    /// Takes only the permission input and a token; no permission ids or error message are
    /// involved.
    /// </summary>
    public Task<PermissionCheckResult> GetPermissionUserAsync(
        IBasePermission basePermission,
        CancellationToken cancellationToken);
}
