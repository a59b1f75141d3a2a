/*
 * Records that a notification was sent: to which outlet, of what type, when and to whom, plus the
 * aggregate and customer it concerns. Every setter is private, so values arrive only through the
 * constructor or a deserializer. No nested versioned model is carried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications
{
    [ProtoContract]
    public class LogNotificationEvent : BaseEvent
    {
        /// <summary>
        /// Newtonsoft.Json uses this constructor, matching parameter names to JSON properties.
        /// </summary>
        [JsonConstructor]
        public LogNotificationEvent(Guid outletId, NotificationTypes type, DateTime sentAt, string recipient, NotificationAggregateTypes aggregateType, Guid? aggregateId, Guid? customerId)
        {
            OutletId = outletId;
            Type = type;
            SentAt = sentAt;
            Recipient = recipient;
            AggregateType = aggregateType;
            AggregateId = aggregateId;
            CustomerId = customerId;
        }

        public LogNotificationEvent() { }

        [ProtoMember(1)] 
        public Guid OutletId { get; private set; }

        [ProtoMember(2)] 
        public NotificationTypes Type { get; private set; }

        [ProtoMember(3)] 
        public DateTime SentAt { get; private set; }

        [ProtoMember(4)] 
        public string Recipient { get; private set; }

        [ProtoMember(5)] 
        public NotificationAggregateTypes AggregateType { get; private set; }

        /// <summary>
        /// AggregateId and CustomerId are nullable and stored as passed, while AggregateType is a
        /// non-nullable enum and so always holds a value.
        /// </summary>
        [ProtoMember(6)] 
        public Guid? AggregateId { get; private set; }
        
        [ProtoMember(7)] 
        public Guid? CustomerId { get; private set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Enumerable.Empty yields nothing, with the same effect as the yield break used by
            // other events.
            return Enumerable.Empty<Version>();
        }
    }
}
