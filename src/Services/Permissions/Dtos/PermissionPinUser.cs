using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission pin user.
/// </summary>
public class PermissionPinUser : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionPinUser"/> class.
    /// </summary>
    /// <param name="authentications">
    /// The authentications.
    /// </param>
    /// <param name="tenantId">
    /// The tenant id.
    /// </param>
    /// <param name="user">
    /// The user.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionPinUser(IReadOnlyCollection<PermissionTenantUserAuthentication> authentications, Guid tenantId, PermissionUser user)
    {
        // The collection and user are stored as passed, with no null check or copy. An empty
        // authentication list stays empty.
        this.Authentications = authentications;
        // tenantId is held apart from user, and nothing here checks it against the user's tenant
        // users.
        this.TenantId = tenantId;
        this.User = user;
    }

    /// <summary>
    /// Gets the authentications.
    /// </summary>
    public IReadOnlyCollection<PermissionTenantUserAuthentication> Authentications { get; }

    /// <summary>
    /// Gets the tenant id.
    /// </summary>
    public Guid TenantId { get; }

    /// <summary>
    /// Gets the user.
    /// </summary>
    public PermissionUser User { get; }
}
