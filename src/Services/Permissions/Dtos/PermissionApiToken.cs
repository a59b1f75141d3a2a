using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission api token.
/// </summary>
public class PermissionApiToken : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionApiToken"/> class.
    /// </summary>
    /// <param name="id">
    /// The id.
    /// </param>
    /// <param name="accessToken">
    /// The access token.
    /// </param>
    /// <param name="isDisabled">
    /// The is disabled.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="outletId">
    /// The outlet id.
    /// </param>
    /// <param name="tenantId">
    /// The tenant id.
    /// </param>
    /// <param name="integrationId">
    /// The integration id.
    /// </param>
    /// <param name="integrationType">
    /// The integration type.
    /// </param>
    /// <param name="tenantUser">
    /// The tenant user.
    /// </param>
    /// <param name="permissionCheckResult">
    /// The permission check result.
    /// </param>
    /// <param name="outletIds">
    /// The outlet Ids.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionApiToken(Guid id, Guid accessToken, bool isDisabled, string name, Guid? outletId, Guid tenantId, Guid integrationId, IntegrationTypes integrationType, PermissionTenantUser tenantUser, PermissionUser permissionCheckResult, IReadOnlyCollection<Guid> outletIds)
    {
        // Both JSON serializers build this type through this constructor by matching parameter
        // names to property names. Renaming one side without the other leaves that value at its
        // default under Newtonsoft, and makes System.Text.Json reject the type.
        this.Id = id;
        this.AccessToken = accessToken;
        this.IsDisabled = isDisabled;
        this.Name = name;
        this.OutletId = outletId;
        this.TenantId = tenantId;
        // Nothing here checks for null, so tenantUser and permissionCheckResult are stored exactly
        // as given.
        this.TenantUser = tenantUser;
        this.PermissionCheckResult = permissionCheckResult;
        // The collection reference is kept, not copied, so later changes made through the caller's
        // own reference show through this token.
        this.OutletIds = outletIds;
        // Unlike on PermissionTenantUser, the integration id and type are not nullable here, so a
        // token always holds a value for both, even if it is the default.
        this.IntegrationId = integrationId;
        this.IntegrationType = integrationType;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the access token.
    /// </summary>
    public Guid AccessToken { get; }

    /// <summary>
    /// Gets a value indicating whether is disabled.
    /// </summary>
    public bool IsDisabled { get; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the outlet id.
    /// </summary>
    public Guid? OutletId { get; }

    /// <summary>
    /// Gets the tenant id.
    /// </summary>
    public Guid TenantId { get; }

    /// <summary>
    /// Gets the integration id.
    /// </summary>
    public Guid IntegrationId { get; private set; }

    /// <summary>
    /// Gets the integration type.
    /// </summary>
    public IntegrationTypes IntegrationType { get; private set; }

    /// <summary>
    /// Gets the tenant user.
    /// </summary>
    public PermissionTenantUser TenantUser { get; }

    /// <summary>
    /// Gets the permission check result.
    /// </summary>
    public PermissionUser PermissionCheckResult { get; }

    /// <summary>
    /// Gets the outlet ids.
    /// </summary>
    public IReadOnlyCollection<Guid> OutletIds { get; }
}
