/*
 * Requests an SMS and carries everything needed to send it: the outlet, the related aggregate and
 * customer, the target number, the text and the sender name. Every setter is private, so values
 * are set by the JSON constructor or by deserialization. The version is 1.0, and the event reports
 * no sub-versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications
{
    [ProtoContract]
    public class SendSmsEvent : BaseEvent
    {
        [JsonConstructor]
        public SendSmsEvent(
            Guid outletId, NotificationAggregateTypes aggregateType, Guid? aggregateId, Guid? customerId, TelephoneNumber telephoneNumber, string messageBody, string senderName)
        {
            OutletId = outletId;
            AggregateType = aggregateType;
            AggregateId = aggregateId;
            CustomerId = customerId;
            // TelephoneNumber is a value object stored as passed; it is not asked for a version.
            TelephoneNumber = telephoneNumber;
            MessageBody = messageBody;
            // SenderName is stored without any check, so a null or empty name is kept as is.
            SenderName = senderName;
        }

        public SendSmsEvent() { }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public NotificationAggregateTypes AggregateType { get; private set; }

        [ProtoMember(3)]
        public Guid? AggregateId { get; private set; }

        [ProtoMember(4)]
        public Guid? CustomerId { get; private set; }

        [ProtoMember(5)]
        public TelephoneNumber TelephoneNumber { get; private set; }

        [ProtoMember(6)]
        public string MessageBody { get; private set; }

        [ProtoMember(7)]
        public string SenderName { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Returns an empty sequence, so nothing nested is added beside the event's own 1.0.
            return Enumerable.Empty<Version>();
        }
    }
}
