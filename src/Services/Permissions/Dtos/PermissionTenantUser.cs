using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission tenant user.
/// </summary>
public class PermissionTenantUser : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionTenantUser"/> class.
    /// </summary>
    /// <param name="id">
    /// The id.
    /// </param>
    /// <param name="tenantId">
    /// The tenant id.
    /// </param>
    /// <param name="authentications">
    /// The authentications.
    /// </param>
    /// <param name="integrationId">
    /// The integration id.
    /// </param>
    /// <param name="integrationType">
    /// The integration type.
    /// </param>
    /// <param name="isTenantAdmin">
    /// The is tenant admin.
    /// </param>
    /// <param name="permissionGroups">
    /// The permission groups.
    /// </param>
    /// <param name="outletIds">
    /// The outlet ids.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionTenantUser(Guid id, Guid tenantId, IReadOnlyCollection<PermissionTenantUserAuthentication> authentications, Guid? integrationId, IntegrationTypes? integrationType, bool isTenantAdmin, IReadOnlyCollection<PermissionTenantUserPermissionGroup> permissionGroups, IReadOnlyCollection<Guid> outletIds)
    {
        // Both JSON serializers bind by parameter name, so a rename must keep each parameter
        // matched to its property.
        this.Id = id;
        this.TenantId = tenantId;
        this.Authentications = authentications;
        // Integration id and type are nullable and set independently. Nothing here requires both
        // to be present or both to be absent.
        this.IntegrationId = integrationId;
        this.IntegrationType = integrationType;
        // Because the setter is private, only SetIsAdmin can change this flag after construction,
        // and only to true.
        this.IsTenantAdmin = isTenantAdmin;
        this.PermissionGroups = permissionGroups;
        this.OutletIds = outletIds;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the tenant id.
    /// </summary>
    public Guid TenantId { get; }

    /// <summary>
    /// Gets the authentications.
    /// </summary>
    public IReadOnlyCollection<PermissionTenantUserAuthentication> Authentications { get; }

    /// <summary>
    /// Gets the integration id.
    /// </summary>
    public Guid? IntegrationId { get; }

    /// <summary>
    /// Gets the integration type.
    /// </summary>
    public IntegrationTypes? IntegrationType { get; }

    /// <summary>
    /// Gets a value indicating whether is tenant admin.
    /// </summary>
    public bool IsTenantAdmin { get; private set; }

    /// <summary>
    /// Gets the permission groups.
    /// </summary>
    public IReadOnlyCollection<PermissionTenantUserPermissionGroup> PermissionGroups { get; }

    /// <summary>
    /// Gets the outlet ids.
    /// </summary>
    public IReadOnlyCollection<Guid> OutletIds { get; }

    /// <summary>
    /// Sets the is admin.
    /// </summary>
    public PermissionTenantUser SetIsAdmin()
    {
        // This changes the flag on this same instance and returns it for chaining, so every holder
        // of the reference sees the change. This class gives no way to clear the flag again.
        this.IsTenantAdmin = true;
        return this;
    }
}
