using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Weltetor.Wildcat.Shared.Services.Permissions.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Authentication;

/// <summary>
/// PermissionService over users the test gives it: a manager holding permission P through a group, a cashier
/// without it (both of tenant T, outlet O1), the manager's PIN, and an API token bound to outlet O1.
/// </summary>
public class PermissionServiceTests
{
    private static readonly Guid P = Guid.NewGuid(), T = Guid.NewGuid(), O1 = Guid.NewGuid(), O2 = Guid.NewGuid(), Token = Guid.NewGuid();
    private static readonly PermissionUser Manager = User(Guid.NewGuid());
    private static readonly PermissionUser Cashier = User(null);

    [Fact]
    public async Task TenantPermission_IsGrantedThroughTheGroup()
    {
        var result = await Service("manager", HttpContextTypes.BearerToken).CheckPermissionAsync(new TenantCommand(T), P, "denied", CancellationToken.None);

        Assert.Same(Manager, result.PermissionUser);
        Assert.Equal(T, result.TenantUser!.TenantId);
    }

    [Fact]
    public async Task MissingPermission_ThrowsNoPermissionForAction()
    {
        var service = Service("cashier", HttpContextTypes.BearerToken);

        var exception = await Assert.ThrowsAsync<BadRequestException>(() => service.CheckPermissionAsync(new TenantCommand(T), P, "denied", CancellationToken.None));
        Assert.Equal(PermissionErrorCodes.NoPermissionForAction, exception.ErrorCode);
        await Assert.ThrowsAsync<BadRequestException>(() => service.CheckPermissionAsync(new OutletCommand(O1, null), P, "denied", CancellationToken.None));
    }

    [Fact]
    public async Task PinOverride_GrantsAsThePinUser()
    {
        var result = await Service("cashier", HttpContextTypes.BearerToken).CheckPermissionAsync(new OutletCommand(O1, "1234"), P, "denied", CancellationToken.None);

        Assert.Same(Manager, result.PermissionUser);
        Assert.Equal(O1, result.Outlet!.Id);
        await Assert.ThrowsAsync<BadRequestException>(() => Service("cashier", HttpContextTypes.BearerToken).CheckPermissionAsync(new OutletCommand(O1, "9999"), P, "denied", CancellationToken.None));
    }

    [Fact]
    public async Task ApiToken_IsScopedToItsOutletAndTenant()
    {
        var service = Service(Token.ToString(), HttpContextTypes.ApiToken);

        var result = await service.CheckPermissionAsync(new OutletTenantCommand(O1, T), P, "denied", CancellationToken.None);
        Assert.Equal((O1, T), (result.Outlet!.Id, result.Outlet.TenantId));
        await Assert.ThrowsAsync<BadRequestException>(() => service.CheckPermissionAsync(new OutletTenantCommand(O2, T), P, "denied", CancellationToken.None));
        await Assert.ThrowsAsync<BadRequestException>(() => service.CheckPermissionAsync(new TenantCommand(Guid.NewGuid()), P, "denied", CancellationToken.None));
    }

    private static PermissionService Service(string userId, HttpContextTypes type) => new(new UserIdProvider(new UserProviderResult(userId, type)), new UserProvider());

    private static PermissionUser User(Guid? groupId)
    {
        var groups = groupId is { } id ? new[] { new PermissionGroup(id, "Managers", [P], T, PermissionGroupTypes.OutletUser) } : [];
        var tenantUser = new PermissionTenantUser(Guid.NewGuid(), T, [], null, null, false, groups.Select(i => new PermissionTenantUserPermissionGroup(i.Id, null)).ToList(), [O1]);

        return new PermissionUser(Guid.NewGuid(), [], new PersonalName("A", "B"), "a@example.com", false, [tenantUser], [new PermissionOutlet(O1, T)], groups);
    }

    private sealed record TenantCommand(Guid TenantId) : ITenantPermission;

    private sealed record OutletCommand(Guid OutletId, string? PinOverride) : IPinPermission;

    private sealed record OutletTenantCommand(Guid OutletId, Guid TenantId) : IOutletPermission, ITenantPermission;

    private sealed class UserIdProvider(UserProviderResult result) : IUserIdProvider
    {
        public Task<UserProviderResult> GetProviderUserIdAsync(CancellationToken cancellationToken) => Task.FromResult(result);
    }

    private sealed class UserProvider : IPermissionUserProvider
    {
        public Task<PermissionUser?> GetPermissionUserByIdAsync(string providerUserId, IBasePermission command, CancellationToken cancellationToken) =>
            Task.FromResult(providerUserId switch { "manager" => Manager, "cashier" => Cashier, _ => null });

        public Task<IReadOnlyCollection<PermissionUser>?> GetPermissionUsersByPinAsync(string pin, Guid tenantId, CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyCollection<PermissionUser>?>(pin == "1234" && tenantId == T ? [Manager] : []);

        public Task<PermissionApiToken?> GetPermissionApiTokenByAccessTokenAsync(Guid accessToken, CancellationToken cancellationToken) =>
            Task.FromResult<PermissionApiToken?>(accessToken != Token ? null : new PermissionApiToken(Guid.NewGuid(), Token, false, "till", O1, T, Guid.Empty, default,
                new PermissionTenantUser(Guid.NewGuid(), T, [], null, null, false, [], []), null!, []));
    }
}
