/*
 * Asks for a notification to be sent. It names a template and language, the channels to use and
 * one recipient, and gives the sender name and reply-to address. It also names the tenant, outlet
 * and aggregate the message concerns, plus an optional customer. A string dictionary carries the
 * values for the template. Optional members carry an idempotency key, attachments and a body. It
 * reports DTO version 1.0 with no sub-versions, and JSON binds through the constructor.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications;

[ProtoContract]
public class SendNotificationEvent : BaseEvent
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public SendNotificationEvent(
        string templateKey,
        string languageCode,
        List<NotificationChannels> channels,
        NotificationRecipient recipient,
        string senderName,
        string replyToEmail,
        Guid tenantId,
        Guid outletId,
        NotificationAggregateTypes aggregateType,
        Guid aggregateId,
        Guid? customerId,
        Dictionary<string, string> payload,
        string? idempotencyKey,
        List<NotificationAttachment>? attachments,
        string? body)
    {
        TemplateKey = templateKey;
        LanguageCode = languageCode;
        Channels = channels;
        Recipient = recipient;
        SenderName = senderName;
        ReplyToEmail = replyToEmail;
        TenantId = tenantId;
        OutletId = outletId;
        AggregateType = aggregateType;
        AggregateId = aggregateId;
        CustomerId = customerId;
        Payload = payload;
        IdempotencyKey = idempotencyKey;
        Attachments = attachments;
        Body = body;
    }

    public SendNotificationEvent() { }

    [ProtoMember(1)]
    public string TemplateKey { get; private set; }

    [ProtoMember(2)]
    public string LanguageCode { get; private set; }

    /// <summary>
    /// A list, so one event can target several channels; protobuf-net writes each entry as a
    /// repeated field 3, and an empty list writes nothing, so a receiver may find the property
    /// null.
    /// </summary>
    [ProtoMember(3)]
    public List<NotificationChannels> Channels { get; private set; }

    [ProtoMember(4)]
    public NotificationRecipient Recipient { get; private set; }

    [ProtoMember(5)]
    public string SenderName { get; private set; }

    [ProtoMember(6)]
    public string ReplyToEmail { get; private set; }

    [ProtoMember(7)]
    public Guid TenantId { get; private set; }

    [ProtoMember(8)]
    public Guid OutletId { get; private set; }

    [ProtoMember(9)]
    public NotificationAggregateTypes AggregateType { get; private set; }

    [ProtoMember(10)]
    public Guid AggregateId { get; private set; }

    [ProtoMember(11)]
    public Guid? CustomerId { get; private set; }

    /// <summary>
    /// A string-to-string map under field 12; as with the lists, an empty map writes nothing on the
    /// wire.
    /// </summary>
    [ProtoMember(12)]
    public Dictionary<string, string> Payload { get; private set; }

    /// <summary>
    /// Optional here, though NotificationOutcomeEvent declares its IdempotencyKey as a non-null
    /// string.
    /// </summary>
    [ProtoMember(13)]
    public string? IdempotencyKey { get; private set; }

    [ProtoMember(14)]
    public List<NotificationAttachment>? Attachments { get; private set; }

    [ProtoMember(15)]
    public string? Body { get; private set; }

    public override Version GetDtoVersion() => new Version(1, 0);

    protected override IEnumerable<Version> GetSubVersions() => [];
}
