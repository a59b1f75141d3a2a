/*
 * Looks up permission users by provider user id or by PIN within a tenant, and API tokens by
 * access token. Every lookup returns a nullable result.
 */
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Permissions;

public interface IPermissionUserProvider
{
    public Task<PermissionUser?> GetPermissionUserByIdAsync(
        string providerUserId,
        IBasePermission command,
        CancellationToken cancellationToken);

    /// <summary>
    /// Results come as a read-only collection of users, or null, rather than as a single user.
    /// </summary>
    public Task<IReadOnlyCollection<PermissionUser>?> GetPermissionUsersByPinAsync(
        string pin,
        Guid tenantId,
        CancellationToken cancellationToken);

    public Task<PermissionApiToken?> GetPermissionApiTokenByAccessTokenAsync(
        Guid accessToken,
        CancellationToken cancellationToken);
}
