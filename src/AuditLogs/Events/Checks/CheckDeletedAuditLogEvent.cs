/*
 * Records the deletion of a check with its location, sale source, items and an optional target
 * check id. Newtonsoft.Json builds it through the attributed constructor, while protobuf-net uses
 * the private constructor and fills tags 1 to 14. It carries two action-type properties,
 * ActionType and ActionTypes, each filled from its own parameter. GetDtoVersion reports 1.5.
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
    public class CheckDeletedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// JSON fields bind to parameters by name without regard to case, so the JSON names
        /// "actionType" and "actionTypes" feed different parameters.
        /// </summary>
        [JsonConstructor]
        public CheckDeletedAuditLogEvent(Guid outletId,
			Guid checkId,
			Guid tenantUserId,
			Guid? clientId,
			SalesLocationInfoWithName salesLocation,
			Guid saleSourceId,
			List<CheckItem> items,
			CheckActionTypes actionType,
			Guid? targetCheckId,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified,
			DateTime timestamp,
			Incremental incremental,
            CheckActionTypes actionTypes)
        {
            OutletId = outletId;
            CheckId = checkId;
            TenantUserId = tenantUserId;
            ClientId = clientId;
            SalesLocation = salesLocation;
            SaleSourceId = saleSourceId;
            // Stores the caller's list reference, so later edits to that list are visible here.
            Items = items;
            ActionType = actionType;
            TargetCheckId = targetCheckId;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
            // ActionTypes comes from the trailing parameter and is not derived from ActionType;
            // nothing here relates the two, so they can differ.
            ActionTypes = actionTypes;
        }

        /// <summary>
        /// Lets protobuf-net create an empty instance and then set the tagged members.
        /// </summary>
        private CheckDeletedAuditLogEvent()
        {
        }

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
        public Guid SaleSourceId { get; private set; }
        [ProtoMember(7)] 
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(8)] 
        public CheckActionTypes ActionType { get; private set; }
        /// <summary>
        /// Nullable and not compared with CheckId, so any value or null is kept.
        /// </summary>
        [ProtoMember(9)] 
        public Guid? TargetCheckId { get; private set; }
        [ProtoMember(10)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        [ProtoMember(11)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(12)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(13)] 
        public Incremental Incremental { get; private set; }
        /// <summary>
        /// Tag 14 is the highest here and serializes ActionTypes independently of tag 8.
        /// </summary>
        [ProtoMember(14)]  
        public CheckActionTypes ActionTypes { get; private set; }

        /// <summary>
        /// Returns 1.5, which compares greater than the 1.4 reported by the other check events
        /// shown.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 5);
        }
    }
}
