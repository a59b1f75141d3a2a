using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models.Permissions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Permissions;

/// <summary>
///     Represents a permission and the type of client allowed to use it, for example the back office web client, a pos
///     client or a kitchen display client.
/// </summary>
[ProtoContract]
public class Permission
    : IMessageQueueDto
{
    /// <summary>
    ///     Create a new instance of the <see cref="Permission" /> type including all the needed properties.
    /// </summary>
    /// <param name="id">The unique id used to identify the permission.</param>
    /// <param name="created">The time of creation for the permission.</param>
    /// <param name="modified">The time for the last modification of the permission.</param>
    /// <param name="name">The name of the permission.</param>
    /// <param name="clientType">The <see cref="PermissionClientTypes" /> the permission is available for.</param>
    public Permission(
        Guid id,
        DateTime created,
        DateTime modified,
        string name,
        PermissionClientTypes clientType,
        PermissionClientSectionTypes clientSectionType)
    {
        // Assigns each argument unchanged, with no validation. A null name or a default Guid id is
        // stored as given.
        Id = id;
        Created = created;
        Modified = modified;
        Name = name;
        ClientType = clientType;
        ClientSectionType = clientSectionType;
    }

    /// <summary>
    ///     Create a new instance of the <see cref="Permission" /> type and uses the default constructor to instantiate that
    ///     instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public Permission()
    {
    }

    /// <summary>
    ///     Gets a unique id used to identify the permission.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the time of creation for the permission.
    /// </summary>
    [ProtoMember(2)]
    public DateTime Created { get; set; }

    /// <summary>
    ///     Gets the time for the last modification of the permission.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    ///     Gets the name of the permission.
    /// </summary>
    [ProtoMember(4)]
    public string Name { get; set; }

    /// <summary>
    ///     Gets the <see cref="PermissionClientTypes" /> the permission is available for.
    /// </summary>
    [ProtoMember(5)]
    public PermissionClientTypes ClientType { get; set; }

    /// <summary>
    /// Tag 6 sits after the five documented members. Protobuf identifies fields by tag number, not
    /// by property order, so this tag must stay fixed once messages using it are in flight.
    /// </summary>
    [ProtoMember(6)]
    public PermissionClientSectionTypes ClientSectionType { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(1, 1);
}
