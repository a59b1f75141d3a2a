/*
 * Records a change of discount on a check as before-and-after pairs for the discount value,
 * discount id and amount. The check's location and items are stored alongside those pairs.
 * Newtonsoft.Json uses the attributed constructor, and protobuf-net uses the private constructor
 * and then sets tags 1 to 16. The constructor only copies arguments, so any difference between a
 * before and an after value must be worked out by whoever reads the event. The reported version is
 * fixed at 1.4.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks
{
    [ProtoContract]
    public class CheckDiscountedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// Parameters are bound from JSON by name; a JSON payload that lacks a field passes that
        /// parameter's default value.
        /// </summary>
        [JsonConstructor]
        public CheckDiscountedAuditLogEvent(Guid checkId,
            Guid outletId, 
            DiscountValue discountValueBefore,
            DiscountValue discountValueAfter,
            Guid? discountIdBefore,
            Guid? discountIdAfter,
            Money amountBefore,
            Money amountAfter,
            Guid? clientId,
            Guid tenantUserId,
            SalesLocationInfoWithName salesLocation,
            List<CheckItem> items,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified,
            DateTime timestamp,
            Incremental incremental)
        {
            CheckId = checkId;
            OutletId = outletId;
            // Both discount values are stored as passed with no check that they differ, so an
            // event can carry identical before and after values.
            DiscountValueBefore = discountValueBefore;
            DiscountValueAfter = discountValueAfter;
            DiscountIdBefore = discountIdBefore;
            DiscountIdAfter = discountIdAfter;
            // The amounts are taken as given and are not recomputed from the discount values or
            // the items.
            AmountBefore = amountBefore;
            AmountAfter = amountAfter;
            ClientId = clientId;
            TenantUserId = tenantUserId;
            SalesLocation = salesLocation;
            Items = items;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Protobuf-net creates the instance through this constructor and then writes each tagged
        /// property.
        /// </summary>
        private CheckDiscountedAuditLogEvent()
        {
        }

        [ProtoMember(1)] 
        public Guid CheckId { get; private set; }
        [ProtoMember(2)] 
        public Guid OutletId { get; private set; }
        /// <summary>
        /// The before and after pairs use tags 3 to 8; a new field needs an unused tag, such as 17,
        /// to keep older payloads readable.
        /// </summary>
        [ProtoMember(3)] 
        public DiscountValue DiscountValueBefore { get; private set; }
        [ProtoMember(4)] 
        public DiscountValue DiscountValueAfter { get; private set; }
        [ProtoMember(5)] 
        public Guid? DiscountIdBefore { get; private set; }
        [ProtoMember(6)] 
        public Guid? DiscountIdAfter { get; private set; }
        [ProtoMember(7)] 
        public Money AmountBefore { get; private set; }
        [ProtoMember(8)] 
        public Money AmountAfter { get; private set; }
        [ProtoMember(9)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(10)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(11)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        /// <summary>
        /// Holds the caller's list reference rather than a copy.
        /// </summary>
        [ProtoMember(12)] 
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(13)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// SourceModified has a public setter, so it can be changed after construction, unlike its
        /// private-set neighbours.
        /// </summary>
        [ProtoMember(14)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(15)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(16)] 
        public Incremental Incremental { get; private set; }

        /// <summary>
        /// Returns Version 1.4 on each call: Major 1, Minor 4.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
