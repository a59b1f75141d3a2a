using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Clients
{
    /// <summary>
    /// Shared base for cash box events, carrying the outlet, the POS and the time of the event; its
    /// properties have no ProtoMember attributes.
    /// </summary>
    public abstract class CashBoxStatusEventBase : BaseEvent
    {
        public CashBoxStatusEventBase() { }

        protected CashBoxStatusEventBase(Guid outletId, Guid posId, string posName, DateTime timeStamp)
        {
            OutletId = outletId;
            PosId = posId;
            PosName = posName;
            TimeStamp = timeStamp;
        }

        public Guid OutletId { get; set; }

        public Guid PosId { get; set; }

        public string PosName { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
