/*
 * Reports a new change sum for one POS of an outlet. It carries the POS name and the amount as
 * Money, has version 1.0 and reports no sub-versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Clients
{
    [ProtoContract]
    public class PosChangeSumUpdatedEvent : BaseEvent
    {
        /// <summary>
        /// The public parameterless constructor and public setters let a deserializer fill each
        /// property directly.
        /// </summary>
        public PosChangeSumUpdatedEvent() { }

        public PosChangeSumUpdatedEvent(Guid outletId, Guid posId, string name, Money amount)
        {
            OutletId = outletId;
            PosId = posId;
            Name = name;
            Amount = amount;
        }
        
        [ProtoMember(1)]
        public Guid OutletId { get; set; }
        
        [ProtoMember(2)]
        public Guid PosId { get; set; }
        
        [ProtoMember(3)]
        public string Name { get; set; }
        
        /// <summary>
        /// Money is a value object here, and no version is requested from it.
        /// </summary>
        [ProtoMember(4)]
        public Money Amount { get; set; }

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
