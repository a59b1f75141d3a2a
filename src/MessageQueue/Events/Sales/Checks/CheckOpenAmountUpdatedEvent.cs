/*
 * Reports an outlet's total of open check amounts together with a separate total for each client,
 * keyed by client id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Checks
{
    [ProtoContract]
    public class CheckOpenAmountUpdatedEvent : BaseEvent
    {
        public CheckOpenAmountUpdatedEvent() { }

        public CheckOpenAmountUpdatedEvent(Guid outletId, decimal openChecksAmount, Dictionary<Guid, decimal> clientOpenChecksAmounts)
        {
            OutletId = outletId;
            OpenChecksAmount = openChecksAmount;
            // The dictionary reference is kept rather than copied, so later changes made by the
            // caller show up in the event; a null dictionary is stored as null.
            ClientOpenChecksAmounts = clientOpenChecksAmounts;
        }
        
        [ProtoMember(1)]
        public Guid OutletId { get; set; }
        
        [ProtoMember(2)]
        public decimal OpenChecksAmount { get; set; }
        
        /// <summary>
        /// A Dictionary maps each key to one amount, so a client appears at most once.
        /// </summary>
        [ProtoMember(3)]
        public Dictionary<Guid, decimal> ClientOpenChecksAmounts { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        /// <summary>
        /// Carries only plain values and a dictionary, so there are no sub-versions.
        /// </summary>
        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
