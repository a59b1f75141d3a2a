/*
 * Records an update to a discount as old and new type and value pairs, with its name and the
 * outlet ids involved. Newtonsoft.Json builds it through the attributed constructor, and
 * protobuf-net uses the private constructor and then sets tags 1 to 10. Values are copied as
 * passed without comparison or derivation. The version is fixed at 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Discounts
{
    [ProtoContract]
    public class DiscountUpdatedAuditLogEvent : IDiscountAuditLogEvent
    {
        /// <summary>
        /// Parameters bind from JSON by name; an absent nullable value passes null.
        /// </summary>
        [JsonConstructor]
        public DiscountUpdatedAuditLogEvent(
            Guid discountId,
            Guid tenantId,
            string name,
            DiscountTypes oldType,
            decimal? oldAllValue,
            DiscountTypes newType,
            decimal? newAllValue,
            IReadOnlyCollection<Guid> outletIds,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified)
        {
            DiscountId = discountId;
            TenantId = tenantId;
            Name = name;
            OldType = oldType;
            // Each value is nullable and stored apart from its type, so any type can be paired
            // with a value or with null.
            OldAllValue = oldAllValue;
            NewType = newType;
            NewAllValue = newAllValue;
            // Stores the caller's collection reference rather than a copy.
            OutletIds = outletIds;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
        }

        /// <summary>
        /// Lets protobuf-net create the instance before assigning tagged members.
        /// </summary>
        private DiscountUpdatedAuditLogEvent()
        {
        }

        [ProtoMember(1)] 
        public Guid DiscountId { get; private set; }
        [ProtoMember(2)] 
        public Guid TenantId { get; private set; }
        [ProtoMember(3)] 
        public string Name { get; private set; }
        [ProtoMember(4)] 
        public DiscountTypes OldType { get; private set; }
        [ProtoMember(5)] 
        public decimal? OldAllValue { get; private set; }
        [ProtoMember(6)] 
        public DiscountTypes NewType { get; private set; }
        [ProtoMember(7)] 
        public decimal? NewAllValue { get; private set; }
        [ProtoMember(8)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        [ProtoMember(9)] 
        public DateTime SourceModified { get; set; }
        /// <summary>
        /// Declared last with tag 10 though it is the eighth constructor parameter; the wire layout
        /// follows tags and JSON binds by name, so declaration order has no effect.
        /// </summary>
        [ProtoMember(10)] 
        public IReadOnlyCollection<Guid> OutletIds { get; private set; }

        /// <summary>
        /// Returns 1.0 on every call.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
