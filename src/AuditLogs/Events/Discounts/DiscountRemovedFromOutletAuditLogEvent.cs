/*
 * Records that a discount was removed from one outlet, carrying the discount, tenant and outlet
 * ids with the discount name. It has no Timestamp or Incremental, unlike the check events.
 * Newtonsoft.Json uses the attributed constructor, and protobuf-net uses the private one and then
 * fills tags 1 to 6. The version is fixed at 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Discounts
{
    [ProtoContract]
    public class DiscountRemovedFromOutletAuditLogEvent : IDiscountAuditLogEvent
    {
        /// <summary>
        /// JSON fields bind to these parameters by name without regard to case.
        /// </summary>
        [JsonConstructor]
        public DiscountRemovedFromOutletAuditLogEvent(
            Guid discountId,
            Guid tenantId,
            Guid outletId,
            string name,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified)
        {
            DiscountId = discountId;
            TenantId = tenantId;
            OutletId = outletId;
            // The name is stored as passed and may be null or empty.
            Name = name;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
        }

        /// <summary>
        /// Gives protobuf-net an empty instance to fill.
        /// </summary>
        private DiscountRemovedFromOutletAuditLogEvent()
        {
        }

        [ProtoMember(1)] 
        public Guid DiscountId { get; private set; }
        [ProtoMember(2)] 
        public Guid TenantId { get; private set; }
        [ProtoMember(3)] 
        public Guid OutletId { get; private set; }
        [ProtoMember(4)] 
        public string Name { get; private set; }
        [ProtoMember(5)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// SourceModified alone has a public setter, so it can be reassigned later.
        /// </summary>
        [ProtoMember(6)] 
        public DateTime SourceModified { get; set; }

        /// <summary>
        /// Returns Version 1.0: Major 1, Minor 0.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
