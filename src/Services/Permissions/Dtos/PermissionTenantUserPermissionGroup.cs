using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission tenant user permission group.
/// </summary>
public class PermissionTenantUserPermissionGroup : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionTenantUserPermissionGroup"/> class.
    /// </summary>
    /// <param name="id">
    /// The id.
    /// </param>
    /// <param name="outletId">
    /// The outlet id.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionTenantUserPermissionGroup(Guid id, Guid? outletId)
    {
        // Both JSON serializers bind id and outletId to Id and OutletId by name.
        this.Id = id;
        // A null outletId is stored as null and is not replaced by a default, so readers must
        // handle both cases.
        this.OutletId = outletId;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the outlet id.
    /// </summary>
    public Guid? OutletId { get; }
}
