/*
 * Immutable MongoDB model of a single permission: a name, the client type and client section type
 * it belongs to, and creation and modification times. PermissionGroup.Permissions refers to
 * permissions by their Guid ids. The model is built only through the JSON constructor, with no
 * checks, and only ArchiveMetadata can be set later.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Models.Permissions;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Permissions;

/// <summary>
/// Stored in the MongoDB collection named after the class, at model version 1.1, with no Redis
/// entry.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(Permission), Version = "1.1")]
public class Permission : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    [JsonConstructor]
    public Permission(
        Guid id,
        DateTime created,
        DateTime modified,
        string name,
        PermissionClientTypes clientType,
        PermissionClientSectionTypes clientSectionType)
    {
        Id = id;
        Created = created;
        Modified = modified;
        Name = name;
        ClientType = clientType;
        ClientSectionType = clientSectionType;
    }
    #endregion ctor

    #region Properties
    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public string Name { get; }
    public PermissionClientTypes ClientType { get; }
    public PermissionClientSectionTypes ClientSectionType { get; }

    #endregion

    public IArchiveMetadata ArchiveMetadata { get; set; }
}
