/*
 * Immutable MongoDB model of a tenant's named group of permissions, with a group type and a
 * collection of permission ids. The ids are plain Guids, so nothing here checks that they exist or
 * are unique. The only constructor is the JSON one, which stores the arguments unchecked, and
 * ArchiveMetadata is the one settable property.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PermissionGroups;

/// <summary>
/// Stored in the MongoDB collection named after the class, at model version 1.1, with no Redis
/// entry.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(PermissionGroup), Version = "1.1")]
public class PermissionGroup : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    [JsonConstructor]
    public PermissionGroup(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        PermissionGroupTypes type,
        IReadOnlyCollection<Guid> permissions)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Type = type;
        Permissions = permissions;
    }
    #endregion ctor

    #region Properties
    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public Guid TenantId { get; }

    public string Name { get; }
    public PermissionGroupTypes Type { get; }
    public IReadOnlyCollection<Guid> Permissions { get; }

    #endregion

    public IArchiveMetadata ArchiveMetadata { get; set; }
}
