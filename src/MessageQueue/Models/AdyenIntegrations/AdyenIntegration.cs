/*
 * Protobuf-serializable record of an Adyen integration for a tenant and an optional outlet,
 * carried over the message queue, with a full constructor and an empty one that serializers can
 * fill through the setters.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.AdyenIntegrations
{
    [ProtoContract]
    public class AdyenIntegration : IMessageQueueDto, IVersionableDto
    {
        public AdyenIntegration(Guid id, Guid tenantId, Guid? outletId, DateTime created, DateTime modified, string merchantId, bool isActive)
        {
            Id = id;
            TenantId = tenantId;
            OutletId = outletId;
            Created = created;
            Modified = modified;
            MerchantId = merchantId;
            IsActive = isActive;
            // Type is always Adyen when built with this constructor; the empty constructor leaves
            // it to deserialization or the enum default.
            Type = IntegrationTypes.Adyen;
        }

        public AdyenIntegration()
        {
        }

        /// <summary>
        /// Tag numbers follow a different order from the constructor parameters; the tags, not the
        /// order, define the wire format, and renumbering breaks existing messages.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public DateTime Created { get; set; }

        [ProtoMember(3)]
        public DateTime Modified { get; set; }

        [ProtoMember(4)]
        public Guid TenantId { get; set; }

        [ProtoMember(5)]
        public Guid? OutletId { get; set; }

        [ProtoMember(6)]
        public string MerchantId { get; set; }

        [ProtoMember(7)]
        public bool IsActive { get; set; }

        [ProtoMember(8)]
        public IntegrationTypes Type { get; set; }
        /// <summary>
        /// Reports 2.0, unlike Account and CashInOut, which report 1.0.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(2, 0);
        }
    }
}
