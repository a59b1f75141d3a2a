/*
 * Addresses a notification by an optional email address, an optional telephone number and an
 * optional display name. All three are nullable, so the type itself requires no contact route.
 * JSON binds through the constructor, while protobuf-net uses the parameterless one.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications;

[ProtoContract]
public class NotificationRecipient
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public NotificationRecipient(
        EmailAddress? emailAddress,
        TelephoneNumber? telephoneNumber,
        string? displayName)
    {
        EmailAddress = emailAddress;
        TelephoneNumber = telephoneNumber;
        DisplayName = displayName;
    }

    public NotificationRecipient() { }

    [ProtoMember(1)]
    public EmailAddress? EmailAddress { get; private set; }

    [ProtoMember(2)]
    public TelephoneNumber? TelephoneNumber { get; private set; }

    [ProtoMember(3)]
    public string? DisplayName { get; private set; }
}
