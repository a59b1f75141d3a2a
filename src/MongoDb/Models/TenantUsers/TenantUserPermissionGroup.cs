/*
 * Assigns a permission group id to a tenant user entry, together with an optional outlet id. The
 * permission group id is required and both ids are fixed at construction.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;

public class TenantUserPermissionGroup : IDto
{
    [JsonConstructor]
    public TenantUserPermissionGroup(Guid id, Guid permissionGroupId, Guid? outletId)
    {
        Id = id;
        PermissionGroupId = permissionGroupId;
        OutletId = outletId;
    }

    public Guid Id { get; }

    public Guid PermissionGroupId { get; }

    public Guid? OutletId { get; }
}
