/*
 * Marks a cash box opening. The outlet, POS, POS name and time travel in the base contract, which
 * includes this type under tag 100. The user and local time travel in this class's own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Clients
{
    [ProtoContract]
    public class CashBoxOpenEvent : CashBoxStatusEventBase
    {
        public CashBoxOpenEvent() { }

        /// <summary>
        /// The first four arguments go to the base constructor; only the user and the local time
        /// are set here.
        /// </summary>
        public CashBoxOpenEvent(Guid outletId, Guid posId, string posName, DateTime timeStamp, Guid? userId, DateTime? localTimestamp)
            : base(outletId, posId, posName, timeStamp)
        {
            UserId = userId;
            LocalTimeStamp = localTimestamp;
        }
        
        /// <summary>
        /// Tags are numbered from 1 here too; the base class fields carry their own tags in the base
        /// message.
        /// </summary>
        [ProtoMember(1)]
        public Guid? UserId { get; set; }
        
        /// <summary>
        /// Nullable here, whereas the close event requires a local time.
        /// </summary>
        [ProtoMember(2)]
        public DateTime? LocalTimeStamp { get; set; }

        /// <summary>
        /// Version 1.0, matching the close event.
        /// </summary>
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
