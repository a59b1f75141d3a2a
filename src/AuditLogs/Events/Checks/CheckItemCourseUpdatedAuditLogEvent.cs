/*
 * Records a change of course on a check's items as old and new course names and positions, beside
 * a snapshot of location and items. Newtonsoft.Json uses the attributed constructor, and
 * protobuf-net uses the private constructor and then fills tags 1 to 14. Every value is copied in
 * as passed, with no checking or derivation. The reported version is fixed at 1.4.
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
    public class CheckItemCourseUpdatedAuditLogEvent : ICheckAuditLogEvent
    {
        /// <summary>
        /// Parameters bind from JSON by name; an absent position field passes 0 and an absent name
        /// passes null.
        /// </summary>
        [JsonConstructor]
        public CheckItemCourseUpdatedAuditLogEvent(Guid outletId,
            Guid checkId,
            string oldCourseName,
            string newCourseName,
            int oldCoursePosition,
            int newCoursePosition,
            Guid? clientId,
            Guid tenantUserId,
            SalesLocationInfoWithName salesLocation,
            List<CheckItem> items,
            AuditLogMetadata auditLogMetadata,
            DateTime sourceModified,
            DateTime timestamp,
            Incremental incremental)
        {
            OutletId = outletId;
            CheckId = checkId;
            // Names are stored without checks, so null, empty or unchanged names are kept as
            // given.
            OldCourseName = oldCourseName;
            NewCourseName = newCourseName;
            // Positions are taken unchanged with no range check; moving a course from slot 2 to
            // slot 1 stores 2 and 1 exactly.
            OldCoursePosition = oldCoursePosition;
            NewCoursePosition = newCoursePosition;
            ClientId = clientId;
            TenantUserId = tenantUserId;
            SalesLocation = salesLocation;
            // Stores the caller's list reference, not a copy.
            Items = items;
            AuditLogMetadata = auditLogMetadata;
            SourceModified = sourceModified;
            Timestamp = timestamp;
            Incremental = incremental;
        }

        /// <summary>
        /// Protobuf-net creates the instance here and then writes each tagged member through its
        /// private setter.
        /// </summary>
        private CheckItemCourseUpdatedAuditLogEvent()
        {
        }

        [ProtoMember(1)] 
        public Guid OutletId { get; private set; }
        [ProtoMember(2)] 
        public Guid CheckId { get; private set; }
        /// <summary>
        /// A null course name is not written by protobuf-net and reads back as null.
        /// </summary>
        [ProtoMember(3)] 
        public string OldCourseName { get; private set; }
        [ProtoMember(4)] 
        public string NewCourseName { get; private set; }
        /// <summary>
        /// Int fields are varint-encoded by default, so a negative position takes ten bytes on the
        /// wire.
        /// </summary>
        [ProtoMember(5)] 
        public int OldCoursePosition { get; private set; }
        [ProtoMember(6)] 
        public int NewCoursePosition { get; private set; }
        [ProtoMember(7)] 
        public Guid? ClientId { get; private set; }
        [ProtoMember(8)] 
        public Guid TenantUserId { get; private set; }
        [ProtoMember(9)] 
        public SalesLocationInfoWithName SalesLocation { get; private set; }
        [ProtoMember(10)] 
        public List<CheckItem> Items { get; private set; }
        [ProtoMember(11)] 
        public AuditLogMetadata AuditLogMetadata { get; private set; }
        /// <summary>
        /// SourceModified has a public setter and can change after construction.
        /// </summary>
        [ProtoMember(12)]
        public DateTime SourceModified { get; set; }
        [ProtoMember(13)] 
        public DateTime Timestamp { get; private set; }
        [ProtoMember(14)] 
        public Incremental Incremental { get; private set; }

        /// <summary>
        /// Returns 1.4 on every call.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 4);
        }
    }
}
