using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission user.
/// </summary>
public class PermissionUser : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionUser"/> class.
    /// </summary>
    /// <param name="identityUserId">
    /// The identity user id.
    /// </param>
    /// <param name="authentications">
    /// The authentications.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="email">
    /// The email.
    /// </param>
    /// <param name="isAdmin">
    /// The is admin.
    /// </param>
    /// <param name="tenantUsers">
    /// The tenant users.
    /// </param>
    /// <param name="outlets">
    /// The outlets.
    /// </param>
    /// <param name="permissionGroups">
    /// The permission groups.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionUser(Guid identityUserId, IReadOnlyCollection<PermissionUserAuthentication> authentications, PersonalName name, string email, bool isAdmin, IReadOnlyCollection<PermissionTenantUser> tenantUsers, IReadOnlyCollection<PermissionOutlet> outlets, IReadOnlyCollection<PermissionGroup> permissionGroups)
    {
        // Both JSON serializers bind by parameter name, so keep each parameter matched to its
        // property when renaming.
        this.IdentityUserId = identityUserId;
        this.Authentications = authentications;
        this.Name = name;
        this.Email = email;
        // Because the setter is private, only UnsetAdmin can change this flag after construction,
        // and only to false.
        this.IsAdmin = isAdmin;
        // The collections are stored by reference without copying, so the caller can still change
        // their contents through its own reference.
        this.TenantUsers = tenantUsers;
        this.Outlets = outlets;
        this.PermissionGroups = permissionGroups;
    }

    /// <summary>
    /// Gets the identity user id.
    /// </summary>
    public Guid IdentityUserId { get; }

    /// <summary>
    /// Gets the authentications.
    /// </summary>
    public IReadOnlyCollection<PermissionUserAuthentication> Authentications { get; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public PersonalName Name { get; }

    /// <summary>
    /// Gets the email.
    /// </summary>
    public string Email { get; }

    /// <summary>
    /// Gets a value indicating whether is admin.
    /// </summary>
    public bool IsAdmin { get; private set; }

    /// <summary>
    /// Gets the outlets.
    /// </summary>
    public IReadOnlyCollection<PermissionOutlet> Outlets { get; }

    /// <summary>
    /// Gets the permission groups.
    /// </summary>
    public IReadOnlyCollection<PermissionGroup> PermissionGroups { get; }

    /// <summary>
    /// Gets the tenant users.
    /// </summary>
    public IReadOnlyCollection<PermissionTenantUser> TenantUsers { get; }

    /// <summary>
    /// Unsets the admin.
    /// </summary>
    public PermissionUser UnsetAdmin()
    {
        // This clears the flag on this same instance and returns it for chaining, so every holder
        // of the reference sees the change. This class has no method to set the flag back.
        this.IsAdmin = false;
        return this;
    }
}
