using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission outlet.
/// </summary>
public class PermissionOutlet : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionOutlet"/> class.
    /// </summary>
    /// <param name="id">
    /// The id.
    /// </param>
    /// <param name="tenantId">
    /// The tenant id.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionOutlet(Guid id, Guid tenantId)
    {
        // The JSON serializers bind id and tenantId to Id and TenantId by name, so both pairs of
        // names must stay matched.
        this.Id = id;
        this.TenantId = tenantId;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the tenant id.
    /// </summary>
    public Guid TenantId { get; }
}
