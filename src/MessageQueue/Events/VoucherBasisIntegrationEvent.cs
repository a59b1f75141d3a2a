/*
 * Carries data exchanged with an integration for a voucher basis: the outlet, voucher basis and
 * integration IDs, the direction of the exchange, an external ID and the raw data as a string. Its
 * DTO version is 1.1, and it nests no versioned DTOs.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events
{
    [ProtoContract]
    public class VoucherBasisIntegrationEvent : BaseEvent
    {
        public VoucherBasisIntegrationEvent() { }

        public VoucherBasisIntegrationEvent(Guid outletId, Guid voucherBasisId, Guid integrationId, Directions direction, string externalId, string data)
        {
            OutletId = outletId;
            VoucherBasisId = voucherBasisId;
            IntegrationId = integrationId;
            Direction = direction;
            ExternalId = externalId;
            Data = data;
        }

        /// <summary>
        /// Tag numbers identify fields on the wire. Keep them unchanged when adding fields so that
        /// messages already queued still read correctly.
        /// </summary>
        [ProtoMember(1)]
        public Guid OutletId { get; set; }
        [ProtoMember(2)]
        public Guid VoucherBasisId { get; set; }
        [ProtoMember(3)]
        public Guid IntegrationId { get; set; }
        [ProtoMember(4)]
        public Directions Direction { get; set; }
        [ProtoMember(5)]
        public string ExternalId { get; set; }
        /// <summary>
        /// Data is an opaque string here, and nothing in this class parses it.
        /// </summary>
        [ProtoMember(6)]
        public string Data { get; set; }

        /// <summary>
        /// 1.0: OutletId, VoucherBasisId, RequestData
        /// 1.1: Direction
        /// </summary>
        public override Version GetDtoVersion()
        {
            return new Version(1, 1);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
