/*
 * Records a change of the tenant user id held on a created check, carrying the old and new ids
 * next to a snapshot of the check's location and items. Instances come either from the JSON
 * constructor or, for protobuf-net, from the private constructor followed by setting each tagged
 * property. The reported version is fixed at 1.4.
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
    public class CheckCreatedCheckTenantUserIdUpdatedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// Newtonsoft.Json binds JSON fields to these parameters by name. SourceModified has no
        /// parameter here and is assigned only through its public setter.
        /// </summary>
        [JsonConstructor]
        public CheckCreatedCheckTenantUserIdUpdatedAuditLogEvent(Guid? clientId,
            Guid checkId,
            Guid outletId,
            Guid oldCreatedCheckTenantUserId,
            Guid newCreatedCheckTenantUserId,
            Guid tenantUserId,
            SalesLocationInfoWithName salesLocation,
            List<CheckItem> items,
            AuditLogMetadata auditLogMetadata,
            DateTime timestamp,
            Incremental incremental)
        {
            ClientId = clientId;
            CheckId = checkId;
            OutletId = outletId;
            // The old and new ids are stored as given; nothing compares them, so equal values are
            // accepted.
            OldCreatedCheckTenantUserId = oldCreatedCheckTenantUserId;
            NewCreatedCheckTenantUserId = newCreatedCheckTenantUserId;
            TenantUserId = tenantUserId;
            SalesLocation = salesLocation;
            Items = items;
            AuditLogMetadata = auditLogMetadata;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Lets protobuf-net create the instance before writing the private-set properties.
        /// </summary>
        private CheckCreatedCheckTenantUserIdUpdatedAuditLogEvent()
        {
        }

        /// <summary>
        /// Tags 1 to 12 fix each field's wire identity; a new field needs an unused number so older
        /// payloads still read correctly.
        /// </summary>
        [ProtoMember(1)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(2)] 
        public Guid CheckId { get; private set; }
        [ProtoMember(3)] 
        public Guid OutletId { get; private set; }
        /// <summary>
        /// Tags 4 and 5 hold the two ids passed in and are separate from TenantUserId at tag 6.
        /// </summary>
        [ProtoMember(4)] 
        public Guid OldCreatedCheckTenantUserId { get; private set; }
        [ProtoMember(5)] 
        public Guid NewCreatedCheckTenantUserId { get; private set; }
        [ProtoMember(6)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(7)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        [ProtoMember(8)]
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(9)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        [ProtoMember(10)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(11)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(12)] 
        public Incremental Incremental { get; private set; }

        /// <summary>
        /// Returns 1.4 on every call, matching most of the other check events shown.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
