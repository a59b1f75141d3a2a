using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.PermissionGroups;

/// <summary>
///     Represents a permission group type.
/// </summary>
[ProtoContract]
public class PermissionGroup
    : IMessageQueueDto
{
    /// <summary>
    ///     Create a new instance of the <see cref="PermissionGroup" /> type including all the necessary dependencies.
    /// </summary>
    /// <param name="id">A unique id used to identity the permission group.</param>
    /// <param name="created">Gets the date when the permission group was created.</param>
    /// <param name="modified">Gets the date when the permission group was modified for the last time.</param>
    /// <param name="tenantId">The id of the tenant this permission group is for.</param>
    /// <param name="name">The name of the permission group.</param>
    /// <param name="type">Gets the <see cref="PermissionGroupTypes" /> of the permission group.</param>
    /// <param name="permissions">
    ///     The collection of <see cref="PermissionGroupPermission" /> this permission group contains.
    /// </param>
    public PermissionGroup(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        PermissionGroupTypes type,
        IReadOnlyCollection<PermissionGroupPermission> permissions)
    {
        // The permissions collection is stored by reference, not copied. A caller that later
        // mutates the collection it passed in also changes this message before it is serialized.
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Type = type;
        Permissions = permissions;
    }

    /// <summary>
    ///     Create a new instance of the <see cref="PermissionGroup" /> type and uses the default constructor to instantiate
    ///     that instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public PermissionGroup()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     Gets the unique identifier of this permission group.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the date when the permission group was created.
    /// </summary>
    [ProtoMember(2)]
    public DateTime Created { get; set; }

    /// <summary>
    ///     Gets the date when the permission group was modified for the last time.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the tenant this permission group is for.
    /// </summary>
    [ProtoMember(4)]
    public Guid TenantId { get; set; }

    /// <summary>
    ///     Gets the name of the permission group.
    /// </summary>
    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    ///     Gets the <see cref="PermissionGroupTypes" /> of the permission group.
    /// </summary>
    [ProtoMember(6)]
    public PermissionGroupTypes Type { get; set; }

    /// <summary>
    ///     Gets the collection of <see cref="PermissionGroupPermission" /> this permission group contains.
    /// </summary>
    [ProtoMember(7)]
    public IReadOnlyCollection<PermissionGroupPermission> Permissions { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(1, 1);
}

/// <summary>
///     Represents a sub type used as a relationship between permission groups and permissions.
/// </summary>
[ProtoContract]
public class PermissionGroupPermission
{
    /// <summary>
    ///     Creates a new instance of the <see cref="PermissionGroupPermission" /> type including all the necessary
    ///     dependencies.
    /// </summary>
    /// <param name="id">The unique identifier of this sub object.</param>
    /// <param name="permissionId">The unique identifier of the permission this relation is for.</param>
    public PermissionGroupPermission(
        Guid id,
        Guid permissionId)
    {
        // Relation entry linking a group to one permission. Id identifies the entry itself, and
        // PermissionId is the permission it points to.
        Id = id;
        PermissionId = permissionId;
    }

    /// <summary>
    ///     Creates a new instance of the <see cref="PermissionGroupPermission" /> type and uses the default constructor to
    ///     instantiate that instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public PermissionGroupPermission()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     Gets the unique identifier of this sub object.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the permission this relation is for.
    /// </summary>
    [ProtoMember(2)]
    public Guid PermissionId { get; set; }
}
