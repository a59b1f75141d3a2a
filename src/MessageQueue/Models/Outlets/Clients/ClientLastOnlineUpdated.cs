using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Clients;

/// <summary>
///     Represents a message queue message that can be used for the "outlet-activity-client-lastonline" topic.
/// </summary>
[ProtoContract]
public class ClientLastOnlineUpdated : IMessageQueueDto
{
    /// <summary>
    /// Cached once per type, so every message returns the same Version instance rather than
    /// allocating a new one for each call.
    /// </summary>
    private static readonly Version _version = new Version(1, 1);

    /// <summary>
    ///     Creates a new instance of the type <see cref="ClientLastOnlineUpdated" />.
    /// </summary>
    /// <param name="clientId">The unique identifier of the client activity</param>
    /// <param name="lastOnline">The attribute that should be updated.</param>
    /// <param name="clientVersion">The version of the client software e.g POS</param>
    public ClientLastOnlineUpdated(
        Guid clientId,
        DateTime lastOnline,
        string clientVersion = null)
    {
        // clientVersion defaults to null, so older callers that pass only an id and a time produce
        // a message without a client version.
        ClientId = clientId;
        LastOnline = lastOnline;
        ClientVersion = clientVersion;
    }

    /// <summary>
    ///     Use this instance only for documentation purposes.
    /// </summary>
    public ClientLastOnlineUpdated()
    {
        // An instance of this type is needed for swagger to produce a valid documentation.
    }

    /// <summary>
    ///     Gets the unique identifier of the client.
    /// </summary>
    [ProtoMember(1)]
    public Guid ClientId { get; set; }

    /// <summary>
    ///     Gets the date and time the client was last online.
    /// </summary>
    [ProtoMember(2)]
    public DateTime LastOnline { get; set; }

    /// <summary>
    ///     Gets the version of the client software.
    /// </summary>
    [ProtoMember(3)]
    public string ClientVersion { get; set; }

    /// <inheritdoc />
    public Version GetDtoVersion() => _version;
}
