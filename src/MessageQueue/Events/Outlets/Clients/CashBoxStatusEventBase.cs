using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Clients
{
    /// <summary>
    /// Shared base for cash box events, carrying the outlet, the POS and the time of the event; over
    /// protobuf its fields travel here and each subclass's own fields in its included message.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(CashBoxOpenEvent))]
    [ProtoInclude(101, typeof(CashBoxCloseEvent))]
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

        [ProtoMember(1)]
        public Guid OutletId { get; set; }

        [ProtoMember(2)]
        public Guid PosId { get; set; }

        [ProtoMember(3)]
        public string PosName { get; set; }

        [ProtoMember(4)]
        public DateTime TimeStamp { get; set; }
    }
}
