/*
 * Records the creation of a check as a data object that can round-trip through both
 * Newtonsoft.Json and protobuf-net. JSON reading goes through the attributed constructor.
 * Protobuf-net instead builds the object with the private parameterless constructor and then fills
 * each tagged property. GetDtoVersion reports a fixed 1.4 regardless of the data held.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks
{
    [ProtoContract]
    public class CheckCreatedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing and matches JSON property
        /// names to parameter names without regard to case, so renaming a parameter alone stops
        /// that value being read. The items list is stored by reference, so later changes to the
        /// caller's list show up in this event.
        /// </summary>
        [JsonConstructor]
        public CheckCreatedAuditLogEvent(Guid outletId,
            Guid checkId,
            SalesLocationInfoWithName salesLocation,
            Guid saleSourceId,
            Guid? clientId,
            List<CheckItem> items,
            CheckActionTypes actionType,
            Guid? parentCheckId,
            Guid tenantUserId,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified,
            DateTime timestamp,
            Incremental incremental)
        {
            OutletId = outletId;
            CheckId = checkId;
            SalesLocation = salesLocation;
            SaleSourceId = saleSourceId;
            ClientId = clientId;
            Items = items;
            ActionType = actionType;
            ParentCheckId = parentCheckId;
            TenantUserId = tenantUserId;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Gives protobuf-net an empty instance to fill; it then assigns the tagged properties
        /// through their private setters.
        /// </summary>
        private CheckCreatedAuditLogEvent()
        {
        }

        /// <summary>
        /// Tag numbers, not declaration order, identify each field on the wire; changing or reusing
        /// one makes earlier payloads land in the wrong property or be skipped.
        /// </summary>
        [ProtoMember(1)] 
        public Guid OutletId { get; private set; }
        [ProtoMember(2)] 
        public Guid CheckId { get; private set; }
        [ProtoMember(3)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        [ProtoMember(4)] 
        public Guid SaleSourceId { get; private set; }
        [ProtoMember(5)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(6)]
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(7)] 
        public CheckActionTypes ActionType { get; private set; }
        [ProtoMember(8)] 
        public Guid? ParentCheckId { get; private set; }
        [ProtoMember(9)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(10)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// SourceModified and Incremental have public setters, so unlike the other properties they
        /// can be reassigned after construction.
        /// </summary>
        [ProtoMember(11)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(12)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(13)] 
        public Incremental Incremental { get; set; }

        /// <summary>
        /// Builds a new Version(1, 4) on each call, giving Major 1 and Minor 4; two calls return
        /// equal but distinct objects.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
