/*
 * Carries a request to retry one integration log entry over the message queue, identified by
 * tenant, identifier, integration and log IDs, plus the integration type, entity type and
 * direction. The parameterless constructor lets a serializer build an empty instance and fill the
 * properties, while the other sets every field at once. It reports DTO version 1.0 and an empty
 * sub-version list because it nests no versioned DTOs.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MessageQueue;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events
{
    [ProtoContract]
    public class IntegrationLogRetryEvent : BaseEvent
    {
        public IntegrationLogRetryEvent() { }

        public IntegrationLogRetryEvent(Guid tenantId, string identifier, Guid integrationId, Guid integrationLogId, IntegrationTypes integrationTypes, IntegrationLogEntityTypes integrationEntityType, Directions direction)
        {
            TenantId = tenantId;
            Identifier = identifier;
            IntegrationId = integrationId;
            IntegrationLogId = integrationLogId;
            IntegrationTypes = integrationTypes;
            IntegrationEntityType = integrationEntityType;
            Direction = direction;
        }

        /// <summary>
        /// Tag numbers 1 to 7 name the fields on the wire, so renumbering or reusing one breaks
        /// reading messages already queued.
        /// </summary>
        [ProtoMember(1)]
        public Guid TenantId { get; set; }
        [ProtoMember(2)]
        public string Identifier { get; set; }
        [ProtoMember(3)]
        public Guid IntegrationId { get; set; }
        [ProtoMember(4)]
        public Guid IntegrationLogId { get; set; }
        [ProtoMember(5)]
        public IntegrationTypes IntegrationTypes { get; set; }
        [ProtoMember(6)]
        public IntegrationLogEntityTypes IntegrationEntityType { get; set; }
        [ProtoMember(7)]
        public Directions Direction { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
