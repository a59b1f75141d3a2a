/*
 * Resolves API tokens and users for permission checks through three MongoDB views. Tokens match on
 * access token and must be enabled. User lookup by provider id is scoped by the command's kind:
 * tenant membership, outlet assignment or admin status. PIN lookup is limited to one tenant and
 * returns the linked users with admin unset.
 */
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.MongoDb.Services.Permissions;

public class MongoDbPermissionUserProvider : IPermissionUserProvider
{
    protected IMongoDBView<MongoDbPermissionUser> _userDbView;
    protected IMongoDBView<MongoDbPermissionApiToken> _apiTokenDbView;
    protected IMongoDBView<MongoDbPermissionPinUser> _pinUserDbView;

    public MongoDbPermissionUserProvider(IMongoDBView<MongoDbPermissionUser> userDbView, IMongoDBView<MongoDbPermissionApiToken> apiTokenDbView,
        IMongoDBView<MongoDbPermissionPinUser> pinUserDbView)
    {
        _userDbView = userDbView;
        _apiTokenDbView = apiTokenDbView;
        _pinUserDbView = pinUserDbView;
    }

    public virtual async Task<PermissionApiToken> GetPermissionApiTokenByAccessTokenAsync(System.Guid accessToken, CancellationToken cancellationToken)
    {
        // A disabled token is treated the same as an unknown one.
        return await _apiTokenDbView.FirstOrDefaultAsync(i => i.AccessToken == accessToken && !i.IsDisabled, cancellationToken);
    }

    public virtual async Task<PermissionUser> GetPermissionUserByIdAsync(string providerUserId, IBasePermission command, CancellationToken cancellationToken)
    {
        // The tenant check comes first, so a command that implements both permission interfaces is
        // scoped by tenant only. Admins match regardless of tenant.
        if (command is ITenantPermission tenantPermission)
            return await _userDbView.FirstOrDefaultAsync(i => i.Authentications.Any(j => j.ProviderUserId == providerUserId) &&
                (i.IsAdmin || i.TenantUsers.Any(j => j.TenantId == tenantPermission.TenantId)), cancellationToken);

        // Admins match any outlet. Other users must have this outlet among their Outlets.
        if (command is IOutletPermission outletPermission)
            return await _userDbView.FirstOrDefaultAsync(i => i.Authentications.Any(j => j.ProviderUserId == providerUserId) &&
                (i.IsAdmin || i.Outlets.Any(j => j.Id == outletPermission.OutletId)), cancellationToken);

        // For any other command, only an admin with this provider id matches.
        return await _userDbView.FirstOrDefaultAsync(i => i.Authentications.Any(j => j.ProviderUserId == providerUserId) && i.IsAdmin, cancellationToken);
    }

    public virtual async Task<IReadOnlyCollection<PermissionUser>> GetPermissionUsersByPinAsync(string pin, System.Guid tenantId, CancellationToken cancellationToken)
    {
        // A null or empty PIN returns an empty list without querying.
        if (string.IsNullOrEmpty(pin))
            return [];

        // Matches PIN-type authentications with exactly this PIN within the given tenant. The
        // inner lambda's i is the authentication, not the pin user.
        var pinUsers = await _pinUserDbView.ToListAsync(i => i.TenantId == tenantId && i.Authentications.Any(i => i.AuthenticationType == Authentication.Enums.AuthenticationTypes.Pin && i.Authentication == pin), cancellationToken);

        // Records with no linked user are dropped, and UnsetAdmin is applied to each returned
        // user.
        return pinUsers.Where(i => i.User != null).Select(i => i.User.UnsetAdmin()).ToList();
    }
}
