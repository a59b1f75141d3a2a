/*
 * Records items being added to a check, with the action type, an optional parent check id and a
 * snapshot of location and items. Newtonsoft.Json builds it with the attributed constructor, and
 * protobuf-net uses the private constructor and then sets tags 1 to 12. SourceModified alone keeps
 * a public setter, so only it can change after construction. The version is fixed at 1.4.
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
    public class CheckItemAddedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// JSON fields bind to these parameters by name; a missing field passes that parameter's
        /// default value.
        /// </summary>
        [JsonConstructor]
        public CheckItemAddedAuditLogEvent(Guid outletId,
            Guid checkId,
            Guid tenantUserId,
            Guid? clientId,
            SalesLocationInfoWithName salesLocation,
            List<CheckItem> items,
            CheckActionTypes actionType,
            Guid? parentCheckId,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified,
            DateTime timestamp,
            Incremental incremental)
        {
            OutletId = outletId;
            CheckId = checkId;
            TenantUserId = tenantUserId;
            ClientId = clientId;
            SalesLocation = salesLocation;
            // Items is the caller's list reference; nothing here marks which entries were added.
            Items = items;
            ActionType = actionType;
            ParentCheckId = parentCheckId;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Lets protobuf-net create an instance before it assigns the tagged properties.
        /// </summary>
        private CheckItemAddedAuditLogEvent()
        {
        }

        /// <summary>
        /// Tags, not member order, identify fields on the wire; reusing or renumbering one breaks
        /// reading of stored events.
        /// </summary>
        [ProtoMember(1)] 
        public Guid OutletId { get; private set; }
        [ProtoMember(2)] 
        public Guid CheckId { get; private set; }
        [ProtoMember(3)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(4)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(5)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        [ProtoMember(6)] 
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(7)] 
        public CheckActionTypes ActionType { get; private set; }
        /// <summary>
        /// Nullable; a null ParentCheckId is not written by protobuf-net and reads back as null.
        /// </summary>
        [ProtoMember(8)] 
        public Guid? ParentCheckId { get; private set; }
        [ProtoMember(9)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// A public setter lets SourceModified be reassigned after construction.
        /// </summary>
        [ProtoMember(10)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(11)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(12)] 
        public Incremental Incremental { get; private set; }

        /// <summary>
        /// Returns Version 1.4, with Major 1 and Minor 4.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
