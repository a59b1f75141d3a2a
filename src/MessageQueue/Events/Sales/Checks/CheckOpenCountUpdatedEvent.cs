/*
 * Reports how many checks are open for an outlet and, optionally, for one client of that outlet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Checks
{
    [ProtoContract]
    public class CheckOpenCountUpdatedEvent : BaseEvent
    {
        public CheckOpenCountUpdatedEvent() { }

        /// <summary>
        /// The client arguments default to null, so new CheckOpenCountUpdatedEvent(id, 5) sets
        /// OpenChecksCount to 5 and leaves both client properties null. Nothing requires the two
        /// client values to be given together.
        /// </summary>
        public CheckOpenCountUpdatedEvent(Guid outletId, int openChecksCount, Guid? clientId = null, int? clientOpenChecksCount = null)
        {
            OutletId = outletId;
            OpenChecksCount = openChecksCount;
            ClientId = clientId;
            ClientOpenChecksCount = clientOpenChecksCount;
        }
        
        [ProtoMember(1)]
        public Guid OutletId { get; set; }
        
        [ProtoMember(2)]
        public int OpenChecksCount { get; set; }
        
        [ProtoMember(3)]
        public Guid? ClientId { get; set; }
        
        /// <summary>
        /// Nullable, so an update for the whole outlet can omit a client count.
        /// </summary>
        [ProtoMember(4)]
        public int? ClientOpenChecksCount { get; set; }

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
