/*
 * Describes one file attached to a notification: its file name, content type, disposition, an
 * optional content id and a storage path. Both JSON libraries are pointed at the five-argument
 * constructor. protobuf-net uses the public parameterless constructor and sets the private
 * setters.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications;

[ProtoContract]
public class NotificationAttachment
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public NotificationAttachment(
        string fileName,
        string contentType,
        string disposition,
        string contentId,
        string storagePath)
    {
        FileName = fileName;
        ContentType = contentType;
        Disposition = disposition;
        ContentId = contentId;
        StoragePath = storagePath;
    }

    public NotificationAttachment() { }

    [ProtoMember(1)]
    public string FileName { get; private set; }

    [ProtoMember(2)]
    public string ContentType { get; private set; }

    [ProtoMember(3)]
    public string Disposition { get; private set; }

    /// <summary>
    /// ContentId is the only member declared nullable, so consumers must handle its absence.
    /// </summary>
    [ProtoMember(4)]
    public string? ContentId { get; private set; }

    [ProtoMember(5)]
    public string StoragePath { get; private set; }
}
