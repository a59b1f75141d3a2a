/*
 * Holds one SMS request as a protobuf-net contract. The public constructor checks its arguments.
 * The private one lets the serializer create an instance on the receiving side. Tags 1 to 7
 * identify each member on the wire, so both ends must agree on them.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Notification.V1.Sms.V0.Commands.Send;

[ProtoContract]
public class SendSmsCommand
{
    /// <summary>
    /// TelephoneNumber, MessageBody and SenderName must not be null, or this throws
    /// ArgumentNullException. An empty string passes the check. AggregateId and CustomerId may be
    /// null.
    /// </summary>
    public SendSmsCommand(Guid outletId, NotificationAggregateTypes aggregateType, Guid? aggregateId, Guid? customerId, TelephoneNumber telephoneNumber, string messageBody, string senderName)
    {
        OutletId = outletId;
        AggregateType = aggregateType;
        AggregateId = aggregateId;
        CustomerId = customerId;
        TelephoneNumber = telephoneNumber ?? throw new ArgumentNullException(nameof(telephoneNumber));
        MessageBody = messageBody ?? throw new ArgumentNullException(nameof(messageBody));
        SenderName = senderName ?? throw new ArgumentNullException(nameof(senderName));
    }

    /// <summary>
    /// Parameterless constructor kept for deserialization; it leaves every property at its default.
    /// </summary>
    private SendSmsCommand()
    {
    }

    /// <summary>
    /// Changing a tag number breaks exchange with peers built against the old number.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; }

    [ProtoMember(2)]
    public NotificationAggregateTypes AggregateType { get; }

    [ProtoMember(3)]
    public Guid? AggregateId { get; }

    [ProtoMember(4)]
    public Guid? CustomerId { get; }

    [ProtoMember(5)]
    public TelephoneNumber TelephoneNumber { get; }

    [ProtoMember(6)]
    public string MessageBody { get; }

    [ProtoMember(7)]
    public string SenderName { get; }
}
