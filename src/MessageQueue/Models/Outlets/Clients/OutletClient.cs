using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Clients;

/// <summary>
///     Represents an arbitrary client that can consume the outlet API.
/// </summary>
[ProtoContract]
public class OutletClient
    : IMessageQueueDto
{
    /// <summary>
    ///     Creates a new instance of the <see cref="OutletClient" /> type.
    /// </summary>
    /// <param name="id">The unique identifier of this client.</param>
    /// <param name="created">The UTC date and time the client was registered.</param>
    /// <param name="modified">The UTC date and time that client was modified for the last time.</param>
    /// <param name="outletId">The unique identifier of the outlet the client is associated with.</param>
    /// <param name="name">The name this client should be referred to by in the UI.</param>
    /// <param name="outletClientGroupId">The unique identifier of the client group the client belongs to.</param>
    /// <param name="outletClientType">The type of client.</param>
    /// <param name="clientKey">A key that can be used to associate this client.</param>
    /// <param name="deleted">
    ///     A time stamp supplied by the client registering itself the first time. The
    ///     time indicates when the client is moved to the bin.
    /// </param>
    public OutletClient(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        string name,
        Guid? outletClientGroupId,
        ClientTypes outletClientType,
        string clientKey,
        DateTime? deleted,
        Guid? licenseId)
    {
        // Every argument is assigned unchanged. Null values for group, deleted and license are
        // kept as null.
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Name = name;
        OutletClientGroupId = outletClientGroupId;
        OutletClientType = outletClientType;
        ClientKey = clientKey;
        Deleted = deleted;
        LicenseId = licenseId;
    }

    /// <summary>
    ///     Creates a new instance of the <see cref="OutletClient" /> type and uses the default constructor to instantiate
    ///     that
    ///     instance.
    ///     <br />
    ///     An instance of this type is needed for Swagger to produce a valid documentation.
    /// </summary>
    public OutletClient()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     Gets the unique identifier of the client.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    ///     Gets the UTC date and time the client was registered.
    /// </summary>
    [ProtoMember(2)]
    public DateTime Created { get; set; }

    /// <summary>
    ///     Gets the UTC date and time that client was modified for the last time.
    /// </summary>
    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the outlet the client is associated with.
    /// </summary>
    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    /// <summary>
    ///     Gets the name this client should be referred to by in the UI.
    /// </summary>
    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    ///     Gets the unique identifier of the client group the client belongs to.
    /// </summary>
    [ProtoMember(6)]
    public Guid? OutletClientGroupId { get; set; }

    /// <summary>
    ///     Gets the type of client.
    /// </summary>
    [ProtoMember(7)]
    public ClientTypes OutletClientType { get; set; }

    /// <summary>
    ///     Gets the key of the client. It can be used be the client to identify itself when consuming the API.
    /// </summary>
    [ProtoMember(8)]
    public string ClientKey { get; set; }

    /// <summary>
    ///     A time stamp supplied by the client registering itself the first time. The time indicates when the client is
    ///     moved
    ///     to the bin.
    /// </summary>
    [ProtoMember(9)]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// Null means no license is linked to this client.
    /// </summary>
    [ProtoMember(10)]
    public Guid? LicenseId { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => new Version(2, 4);
}
