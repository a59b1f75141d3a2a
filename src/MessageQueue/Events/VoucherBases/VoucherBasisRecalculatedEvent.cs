/*
 * Announces that a voucher basis was recalculated, with the IDs of the orders involved. The
 * parameterless constructor is private, so code in other classes must use the JsonConstructor
 * overload, which stores the order list as passed.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.VoucherBases
{
    [ProtoContract]
    public class VoucherBasisRecalculatedEvent : BaseEvent
    {
        [JsonConstructor]
        public VoucherBasisRecalculatedEvent(Guid voucherBasisId, List<Guid> orderIds)
        {
            VoucherBasisId = voucherBasisId;
            OrderIds = orderIds;
        }

        private VoucherBasisRecalculatedEvent() { }

        [ProtoMember(1)]
        public Guid VoucherBasisId { get; set; }
        [ProtoMember(2)]
        public List<Guid> OrderIds { get; set; }

        /// <summary>
        /// 1.0: Initial version with VoucherBasisId and OrderIds
        /// </summary>
        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
        protected override IEnumerable<Version> GetSubVersions()
        {
            // Yields a fixed 1.0 on each enumeration, whatever the event contains.
            yield return new Version(1, 0);
        }
    }
}
