/*
 * Decides whether the current caller may run a command, and throws a BadRequestException carrying
 * PermissionErrorCodes.NoPermissionForAction when it may not. CheckPermissionAsync first resolves
 * the caller through GetPermissionUserAsync, unless an earlier PermissionCheckResult is passed in.
 * It then matches the command's outlet and tenant ids against the user's tenant memberships and
 * permission groups. Commands declare their scope by implementing IOutletPermission,
 * ITenantPermission and IPinPermission, and a command may implement several; outlet checks then
 * run before tenant checks. Bearer-token callers are loaded as permission users, while API-token
 * callers are resolved from a stored token record tied to a tenant and optionally to outlets.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions
{
    public class PermissionService : IPermissionService
    {
        /// <summary>
        /// Supplies the caller's id and its token type, read once per GetPermissionUserAsync call.
        /// </summary>
        protected readonly IUserIdProvider _userIdProvider;
        /// <summary>
        /// Loads permission users by id or by PIN, and API token records by access token; used both
        /// while resolving the caller and on the PIN override paths.
        /// </summary>
        protected readonly IPermissionUserProvider _permissionUserProvider;

        public PermissionService(IUserIdProvider userIdProvider, IPermissionUserProvider permissionUserProvider)
        {
            _userIdProvider = userIdProvider;
            _permissionUserProvider = permissionUserProvider;
        }

        /// <summary>
        /// Wraps the single id in a one-element collection and resolves the caller afresh; with one
        /// id, any and all modes give the same answer.
        /// </summary>
        public Task<PermissionCheckResult> CheckPermissionAsync(IBasePermission command, Guid permissionId, string errorMessage, CancellationToken cancellationToken)
        {
            return CheckPermissionAsync(null, command, [permissionId], errorMessage, cancellationToken);
        }

        public Task<PermissionCheckResult> CheckPermissionAsync(IBasePermission command, IEnumerable<Guid> permissionIds, string errorMessage, CancellationToken cancellationToken, bool anyPermission = false)
        {
            return CheckPermissionAsync(null, command, permissionIds, errorMessage, cancellationToken, anyPermission);
        }


        /// <summary>
        /// Passing a result from an earlier check skips the GetPermissionUserAsync lookup in the
        /// main overload.
        /// </summary>
        public Task<PermissionCheckResult> CheckPermissionAsync(PermissionCheckResult? permissionCheckResult, IBasePermission command, Guid permissionId, string errorMessage, CancellationToken cancellationToken)
        {
            return CheckPermissionAsync(permissionCheckResult, command, [permissionId], errorMessage, cancellationToken);
        }

        public virtual async Task<PermissionCheckResult> CheckPermissionAsync(PermissionCheckResult? permissionCheckResult, IBasePermission basecommand, IEnumerable<Guid> permissionIds, string errorMessage, CancellationToken cancellationToken, bool anyPermission = false)
        {
            // A null from the lookup is kept as is, and both branches below test for null, so it
            // ends at the exception.
            permissionCheckResult ??= await GetPermissionUserAsync(basecommand, cancellationToken);

            // Without a permission user, as in API-token results, access rests only on a
            // tenant-admin tenant user whose tenant or outlet matches the command; the permission
            // ids are not consulted in this branch.
            if (permissionCheckResult?.PermissionUser == null)
            {
                if (permissionCheckResult?.TenantUser != null && permissionCheckResult.TenantUser.IsTenantAdmin)
                {
                    // A tenant mismatch does not fail here, because an outlet command can still
                    // match on the next check.
                    if (basecommand is ITenantPermission tenantCommand && tenantCommand.TenantId == permissionCheckResult.TenantUser.TenantId)
                    {
                        return permissionCheckResult;
                    }

                    if (basecommand is IOutletPermission outletCommand)
                    {
                        if (permissionCheckResult?.Outlet != null && permissionCheckResult.Outlet.Id == outletCommand.OutletId)
                        {
                            return permissionCheckResult;
                        }
                    }
                }
            }

            var permissionUser = permissionCheckResult?.PermissionUser;

            if (permissionUser != null)
            {
                if (basecommand is IOutletPermission outletCommand)
                {
                    // An empty OutletId, or one missing from the user's outlet list, gives a null
                    // outlet, which CheckOutletPermission accepts only for admins.
                    var outlet = outletCommand.OutletId != Guid.Empty ? permissionUser.Outlets.FirstOrDefault(i => i.Id == outletCommand.OutletId) : null;

                    if (CheckOutletPermission(permissionUser, outlet, permissionIds, anyPermission, out var permissionTenantUser))
                    {
                        return new PermissionCheckResult(permissionUser, permissionTenantUser, outlet, permissionCheckResult!.UserProviderResult);
                    }

                    // PIN override: when the signed-in user lacks the permission at a known
                    // outlet, users of the outlet's tenant found by the PIN are tried in order;
                    // the first that passes the same check becomes the result's user, and the
                    // original UserProviderResult is kept.
                    if (outlet != null && outletCommand is IPinPermission pinCommand && !string.IsNullOrEmpty(pinCommand.PinOverride))
                    {
                        var users = await _permissionUserProvider.GetPermissionUsersByPinAsync(pinCommand.PinOverride, outlet.TenantId, cancellationToken);

                        foreach (var user in users)
                        {
                            if (CheckOutletPermission(user, outlet, permissionIds, anyPermission, out permissionTenantUser))
                            {
                                return new PermissionCheckResult(user, permissionTenantUser, outlet, permissionCheckResult!.UserProviderResult);
                            }
                        }
                    }
                }

                // Reached when the outlet checks fail or the command has no outlet scope, so a
                // command implementing both interfaces can pass on tenant-wide permissions alone.
                if (basecommand is ITenantPermission tenantCommand && CheckTenantPermissions(permissionUser, tenantCommand.TenantId, permissionIds, anyPermission, out var tenantUser))
                {
                    return new PermissionCheckResult(permissionUser, tenantUser, null, permissionCheckResult!.UserProviderResult);
                }
            }

            // Reached on a null lookup, an unmatched tenant-admin case or failed permission
            // checks; errorMessage is passed into the exception unchanged.
            throw new BadRequestException(PermissionErrorCodes.NoPermissionForAction, errorMessage);
        }

        /// <summary>
        /// Identifies the caller and builds a preliminary result that tests only whether the user
        /// or token belongs to the command's tenant or outlet, not the requested permission ids,
        /// which CheckPermissionAsync tests afterwards. Null means no usable caller; an empty user
        /// id, or a token type other than bearer or API token, also yields null.
        /// </summary>
        public virtual async Task<PermissionCheckResult?> GetPermissionUserAsync(IBasePermission basePermission, CancellationToken cancellationToken)
        {
            var providerUser = await _userIdProvider.GetProviderUserIdAsync(cancellationToken);

            if (!string.IsNullOrEmpty(providerUser.UserId))
            {
                if (providerUser.Type == HttpContextTypes.BearerToken)
                {
                    var user = await _permissionUserProvider.GetPermissionUserByIdAsync(providerUser.UserId, basePermission, cancellationToken);

                    if (user == null)
                    {
                        return null;
                    }

                    // A command implementing both interfaces tries the outlet first and then falls
                    // back to tenant membership; an admin whose outlet list lacks the id gets a
                    // non-null result without an outlet, so the tenant step is skipped for them.
                    if (basePermission is IOutletPermission outletCommand)
                    {
                        if (basePermission is ITenantPermission tenantTenantPermissionCommand)
                        {
                            var outletPermissionCheckResult = await HandleOutletPermissionAsync(user, basePermission, outletCommand, providerUser, cancellationToken);

                            if (outletPermissionCheckResult != null)
                            {
                                return outletPermissionCheckResult;
                            }

                            var tenantPermissionCheckResult = HandleTenantPermission(user, tenantTenantPermissionCommand, providerUser);

                            if (tenantPermissionCheckResult != null)
                            {
                                return tenantPermissionCheckResult;
                            }

                            return null;
                        }
                    }

                    // Only outlet-only commands reach here, because commands implementing both
                    // interfaces have already returned above.
                    if (basePermission is IOutletPermission outletCommand2)
                    {
                        return await HandleOutletPermissionAsync(user, basePermission, outletCommand2, providerUser, cancellationToken);
                    }

                    // Only tenant-only commands reach here.
                    if (basePermission is ITenantPermission tenantCommand2)
                    {
                        return HandleTenantPermission(user, tenantCommand2, providerUser);
                    }

                    // A command with neither scope interface passes with just the user.
                    return new PermissionCheckResult(user, null, null, providerUser);
                }

                // API tokens are Guids; an id that does not parse falls through to the null at the
                // end.
                if (providerUser.Type == HttpContextTypes.ApiToken && Guid.TryParse(providerUser.UserId, out var accessToken))
                {
                    // Check Token In MongoDb

                    var apiPermission = await _permissionUserProvider.GetPermissionApiTokenByAccessTokenAsync(accessToken, cancellationToken);

                    if (apiPermission == null)
                    {
                        return null;
                    }

                    // A token with a stored result that is not disabled is wrapped as-is and skips
                    // the tenant and outlet checks that follow.
                    if (apiPermission.PermissionCheckResult != null && !apiPermission.IsDisabled)
                    {
                        return new PermissionCheckResult(apiPermission.PermissionCheckResult, null, null, providerUser);
                    }

                    // A record that gets past this point always has a null PermissionCheckResult:
                    // a non-null one either returned above or is disabled and stops here. Every
                    // result built below therefore passes null in the slot that bearer results
                    // fill with the user, and CheckPermissionAsync decides through its
                    // tenant-admin branch.
                    if (apiPermission.TenantUser == null || apiPermission.IsDisabled)
                    {
                        return null;
                    }

                    // Called before any result is built, since every result below carries this
                    // tenant user.
                    apiPermission.TenantUser.SetIsAdmin();

                    if (basePermission is IOutletPermission tenantOutletCommand && basePermission is ITenantPermission tenantTenantPermissionCommand)
                    {
                        // A single bound OutletId is strict: a token bound to outlet A gets null
                        // for a command on outlet B even when the tenant ids match, because the
                        // tenant fallback below is never reached.
                        if (apiPermission.OutletId.HasValue)
                        {
                            if (apiPermission.OutletId == tenantOutletCommand.OutletId)
                            {
                                // The outlet is built from the command's OutletId and the token's
                                // TenantId rather than looked up.
                                return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, new PermissionOutlet(tenantOutletCommand.OutletId, apiPermission.TenantId), providerUser);
                            }

                            return null;
                        }

                        // Without a single OutletId, the OutletIds list is tried first, then the
                        // command's tenant id; a tenant match returns a result without an outlet.
                        if (apiPermission.OutletIds != null && apiPermission.OutletIds.Contains(tenantOutletCommand.OutletId))
                        {
                            return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, new PermissionOutlet(tenantOutletCommand.OutletId, apiPermission.TenantId), providerUser);
                        }

                        if (tenantTenantPermissionCommand.TenantId == apiPermission.TenantId)
                        {
                            return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, null, providerUser);
                        }

                        return null;
                    }

                    // Outlet-only commands follow the same outlet rules but have no tenant
                    // fallback.
                    if (basePermission is IOutletPermission outletCommand)
                    {
                        if (apiPermission.OutletId.HasValue)
                        {
                            if (apiPermission.OutletId == outletCommand.OutletId)
                            {
                                return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, new PermissionOutlet(outletCommand.OutletId, apiPermission.TenantId), providerUser);
                            }

                            return null;
                        }

                        if (apiPermission.OutletIds != null && apiPermission.OutletIds.Contains(outletCommand.OutletId))
                        {
                            return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, new PermissionOutlet(outletCommand.OutletId, apiPermission.TenantId), providerUser);
                        }

                        return null;
                    }

                    // A tenant-only command passes only when its tenant equals the token's.
                    if (basePermission is ITenantPermission tenantCommand)
                    {
                        if (tenantCommand.TenantId == apiPermission.TenantId)
                        {
                            return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, null, providerUser);
                        }

                        return null;
                    }

                    // A command with neither interface passes with the token's tenant user.
                    return new PermissionCheckResult(apiPermission.PermissionCheckResult, apiPermission.TenantUser, null, providerUser);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true once one of the user's tenant users carries the permissions within
        /// tenantId, and reports that tenant user through the out parameter.
        /// </summary>
        protected virtual bool CheckTenantPermissions(PermissionUser? permissionUser, Guid tenantId, IEnumerable<Guid> permissionIds, bool anyPermission, out PermissionTenantUser? permissionTenantUser)
        {
            if (permissionUser == null)
            {
                permissionTenantUser = null;
                return false;
            }

            if (permissionUser.IsAdmin)
            {
                // Admins pass without any permission check. The reported tenant user is the first
                // that is a tenant admin in any tenant or belongs to tenantId, otherwise the first
                // of all; it is null when the user has no tenant users.
                permissionTenantUser = permissionUser.TenantUsers.FirstOrDefault(i => i.IsTenantAdmin || i.TenantId == tenantId) ?? permissionUser.TenantUsers.FirstOrDefault();
                return true;
            }

            // Checked after the admin case, so an empty tenant id blocks only non-admins.
            if (tenantId == Guid.Empty)
            {
                permissionTenantUser = null;
                return false;
            }

            // Tenant users are tried in list order and the first match wins.
            foreach (var itm in permissionUser.TenantUsers)
            {
                if (CheckTenantUserHasTenantPermissions(permissionUser, itm, permissionIds, tenantId, anyPermission))
                {
                    permissionTenantUser = itm;
                    return true;
                }
            }

            permissionTenantUser = null;

            return false;
        }

        /// <summary>
        /// Outlet counterpart of CheckTenantPermissions: true once a tenant user carries the
        /// permissions at this outlet, with that tenant user reported through the out parameter.
        /// </summary>
        protected virtual bool CheckOutletPermission(PermissionUser? permissionUser, PermissionOutlet? outlet, IEnumerable<Guid> permissionIds, bool anyPermission, out PermissionTenantUser? permissionTenantUser)
        {
            if (permissionUser == null)
            {
                permissionTenantUser = null;
                return false;
            }

            if (permissionUser.IsAdmin)
            {
                // Admins pass. The reported tenant user is found by falling back in turn: one
                // listing the outlet's id, then a tenant admin in the outlet's tenant, then any
                // tenant user in that tenant, then the first. With a null outlet no id equals
                // null, so the first tenant user is taken.
                permissionTenantUser = permissionUser.TenantUsers.FirstOrDefault(i => i.OutletIds.Any(j => j == outlet?.Id)) ?? permissionUser.TenantUsers.FirstOrDefault(i => outlet != null && i.TenantId == outlet.TenantId && i.IsTenantAdmin) ?? permissionUser.TenantUsers.FirstOrDefault(i => outlet != null && i.TenantId == outlet.TenantId) ?? permissionUser.TenantUsers.FirstOrDefault();
                return true;
            }

            // Checked after the admin case, so a missing outlet blocks only non-admins.
            if (outlet == null)
            {
                permissionTenantUser = null;
                return false;
            }

            foreach (var itm in permissionUser.TenantUsers)
            {
                if (CheckTenantUserHasOutletPermissions(permissionUser, itm, permissionIds, outlet, anyPermission))
                {
                    permissionTenantUser = itm;
                    return true;
                }
            }

            permissionTenantUser = null;

            return false;
        }

        /// <summary>
        /// Each permission id is mapped to group ids through the user's PermissionGroups
        /// definitions, and the tenant user must hold one of those groups with no OutletId, that
        /// is, tenant-wide.
        /// </summary>
        protected virtual bool CheckTenantUserHasTenantPermissions(PermissionUser permissionUser, PermissionTenantUser permissionTenantUser, IEnumerable<Guid>? permissions, Guid tenantId, bool anyPermission)
        {
            if (permissionTenantUser.TenantId != tenantId)
            {
                return false;
            }

            // A tenant admin passes whatever the ids are, even when the list is empty.
            if (permissionTenantUser.IsTenantAdmin)
            {
                return true;
            }

            // For anyone who is not a tenant admin, a null or empty list denies rather than
            // grants.
            if (permissions == null || !permissions.Any())
            {
                return false;
            }

            // Example: ids [A, B], groups G1 holding A and G2 holding B, and a tenant user with G1
            // tenant-wide but G2 only for outlet X. Any mode passes through A; all mode fails,
            // because G2 is bound to an outlet.
            if (anyPermission)
            {
                foreach (var permissionId in permissions)
                {
                    var permissionGroupIds = permissionUser.PermissionGroups.Where(i => i.Permissions.Contains(permissionId)).Select(i => i.Id);

                    if (permissionGroupIds.Any() && permissionTenantUser.PermissionGroups.Any(i => !i.OutletId.HasValue && permissionGroupIds.Contains(i.Id)))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // All mode: every id must be covered, and a single uncovered id denies.
                foreach (var permissionId in permissions)
                {
                    var permissionGroupIds = permissionUser.PermissionGroups.Where(i => i.Permissions.Contains(permissionId)).Select(i => i.Id);

                    if (!permissionGroupIds.Any() || !permissionTenantUser.PermissionGroups.Any(i => !i.OutletId.HasValue && permissionGroupIds.Contains(i.Id)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as the tenant version, except that a group assignment counts when it is
        /// tenant-wide or bound to this outlet's id. With the example above, checked at outlet X,
        /// all mode passes as well.
        /// </summary>
        protected virtual bool CheckTenantUserHasOutletPermissions(PermissionUser permissionUser, PermissionTenantUser permissionTenantUser, IEnumerable<Guid>? permissions, PermissionOutlet permissionOutlet, bool anyPermission)
        {
            // The outlet's tenant must equal the tenant user's tenant; this is the only tenant
            // test here.
            if (permissionTenantUser.TenantId != permissionOutlet.TenantId)
            {
                return false;
            }

            if (permissionTenantUser.IsTenantAdmin)
            {
                return true;
            }

            if (permissions == null || !permissions.Any())
            {
                return false;
            }

            if (anyPermission)
            {
                foreach (var permissionId in permissions)
                {
                    var permissionGroupIds = permissionUser.PermissionGroups.Where(i => i.Permissions.Contains(permissionId)).Select(i => i.Id);

                    if (permissionGroupIds.Any() && permissionTenantUser.PermissionGroups.Any(i => (!i.OutletId.HasValue || i.OutletId == permissionOutlet.Id) && permissionGroupIds.Contains(i.Id)))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                foreach (var permissionId in permissions)
                {
                    var permissionGroupIds = permissionUser.PermissionGroups.Where(i => i.Permissions.Contains(permissionId)).Select(i => i.Id);

                    if (!permissionGroupIds.Any() || !permissionTenantUser.PermissionGroups.Any(i => (!i.OutletId.HasValue || i.OutletId == permissionOutlet.Id) && permissionGroupIds.Contains(i.Id)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Membership test only: no permission ids are checked and no tenant user is attached.
        /// Admins pass even without any tenant users.
        /// </summary>
        private static PermissionCheckResult? HandleTenantPermission(PermissionUser user, ITenantPermission tenantCommand, UserProviderResult providerUser)
        {
            if ((user.TenantUsers != null && user.TenantUsers.Any(i => i.TenantId == tenantCommand.TenantId)) || user.IsAdmin)
            {
                return new PermissionCheckResult(user, null, null, providerUser);
            }

            return null;
        }

        /// <summary>
        /// Looks up the command's outlet in the user's own outlet list, so a null Outlets list or
        /// an unknown id leads to the admin-only branch at the end.
        /// </summary>
        private async Task<PermissionCheckResult?> HandleOutletPermissionAsync(PermissionUser user, IBasePermission basePermission, IOutletPermission outletCommand, UserProviderResult providerUser, CancellationToken cancellationToken)
        {
            var outlet = user.Outlets?.FirstOrDefault(i => i.Id == outletCommand.OutletId);

            if (outlet != null)
            {
                // The result gets a new PermissionOutlet built from the found outlet's id and
                // tenant id.
                if (user.IsAdmin || (user.TenantUsers != null && user.TenantUsers.Any(i => i.TenantId == outlet.TenantId)))
                {
                    return new PermissionCheckResult(user, null, new PermissionOutlet(outlet.Id, outlet.TenantId), providerUser);
                }

                // PIN override at resolution time: the first PIN user with membership in the
                // outlet's tenant replaces the signed-in user in the result, while the provider
                // info stays that of the original caller.
                if (basePermission is IPinPermission pinCommand && !string.IsNullOrEmpty(pinCommand.PinOverride))
                {
                    var users = await _permissionUserProvider.GetPermissionUsersByPinAsync(pinCommand.PinOverride, outlet.TenantId, cancellationToken);

                    foreach (var itm in users)
                    {
                        if (itm.TenantUsers != null && itm.TenantUsers.Any(i => i.TenantId == outlet.TenantId))
                        {
                            return new PermissionCheckResult(itm, null, new PermissionOutlet(outlet.Id, outlet.TenantId), providerUser);
                        }
                    }
                }

                // A known outlet with no membership and no PIN match gives null, even for users
                // who would pass a tenant check.
                return null;
            }

            // An outlet outside the user's list passes only for admins, and then the result has no
            // outlet.
            if (user.IsAdmin)
            {
                return new PermissionCheckResult(user, null, null, providerUser);
            }

            return null;
        }
    }
}
