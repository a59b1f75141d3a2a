/*
 * Message announcing that an integration was removed. It carries the integration id, the tenant,
 * the integration type and an optional outlet, under fixed protobuf field tags.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Integrations
{
    [ProtoContract]
    public class IntegrationDeletedEvent : BaseEvent
    {
        public IntegrationDeletedEvent(Guid integrationId, Guid tenantId, IntegrationTypes integrationType,
            Guid? outletId)
        {
            IntegrationId = integrationId;
            TenantId = tenantId;
            IntegrationType = integrationType;
            OutletId = outletId;
        }

        /// <summary>
        /// Parameterless constructor lets a deserializer create an empty instance and then fill the
        /// public setters.
        /// </summary>
        public IntegrationDeletedEvent() { }

        [ProtoMember(1)]
        public Guid IntegrationId { get; set; }

        [ProtoMember(2)]
        public Guid TenantId { get; set; }

        [ProtoMember(3)]
        public IntegrationTypes IntegrationType { get; set; }

        /// <summary>
        /// Nullable; the constructor stores a null outlet exactly as given.
        /// </summary>
        [ProtoMember(4)]
        public Guid? OutletId { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(3, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // yield break makes this an iterator that produces no versions, because the event
            // carries no nested versioned model.
            yield break;
        }
    }
}
