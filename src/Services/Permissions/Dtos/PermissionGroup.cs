using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission group.
/// </summary>
public class PermissionGroup : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionGroup"/> class.
    /// </summary>
    /// <param name="id">
    /// The id.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="permissions">
    /// The permissions.
    /// </param>
    /// <param name="tenantId">
    /// The tenant id.
    /// </param>
    /// <param name="type">
    /// The type.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionGroup(Guid id, string name, IReadOnlyCollection<Guid> permissions, Guid tenantId, PermissionGroupTypes type)
    {
        // Both JSON serializers bind by matching these parameter names to the property names, so
        // keep the two in step when renaming either.
        this.Id = id;
        this.Name = name;
        // Permissions is stored by reference, without copying or removing duplicates. A null or
        // empty collection is accepted as is.
        this.Permissions = permissions;
        this.TenantId = tenantId;
        this.Type = type;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the permissions.
    /// </summary>
    public IReadOnlyCollection<Guid> Permissions { get; }

    /// <summary>
    /// Gets the tenant id.
    /// </summary>
    public Guid TenantId { get; }

    /// <summary>
    /// Gets the type.
    /// </summary>
    public PermissionGroupTypes Type { get; }
}
