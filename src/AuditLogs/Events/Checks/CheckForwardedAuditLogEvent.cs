/*
 * Records that a check was forwarded, with a flag for automatic forwarding and a snapshot of
 * location and items. Newtonsoft.Json reads it through the attributed constructor, while
 * protobuf-net uses the private constructor and fills tags 1 to 11. All its properties have
 * private setters, so after construction only deserialization changes them. The version is fixed
 * at 1.4.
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
    public class CheckForwardedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// JSON properties bind to these parameters by name without regard to case.
        /// </summary>
        [JsonConstructor]
        public CheckForwardedAuditLogEvent(Guid? clientId,
            Guid checkId,
            Guid outletId,
            Guid tenantUserId,
            SalesLocationInfoWithName salesLocation,
            bool autoForwarded,
            List<CheckItem> items,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified,
            DateTime timestamp,
            Incremental incremental)
        {
            ClientId = clientId;
            CheckId = checkId;
            OutletId = outletId;
            TenantUserId = tenantUserId;
            SalesLocation = salesLocation;
            AutoForwarded = autoForwarded;
            // Keeps the caller's list reference, so changes to that list after construction show
            // up here.
            Items = items;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Gives protobuf-net an empty instance; any tag absent from a payload keeps its default
        /// value.
        /// </summary>
        private CheckForwardedAuditLogEvent()
        {
        }

        [ProtoMember(1)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(2)] 
        public Guid CheckId { get; private set; }
        [ProtoMember(3)] 
        public Guid OutletId { get; private set; }
        [ProtoMember(4)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(5)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        /// <summary>
        /// If tag 6 is missing from a payload, AutoForwarded reads back as false, the bool default.
        /// </summary>
        [ProtoMember(6)] 
        public bool AutoForwarded { get; private set; }
        [ProtoMember(7)] 
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(8)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// Unlike most of the other check events, SourceModified here has a private setter.
        /// </summary>
        [ProtoMember(9)] 
        public DateTime SourceModified { get; private set; }
        [ProtoMember(10)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(11)] 
        public Incremental Incremental { get; private set; }

        /// <summary>
        /// Returns 1.4 on every call, independent of the data held.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
