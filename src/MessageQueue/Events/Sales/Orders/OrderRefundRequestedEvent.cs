/*
 * Requests a refund of an order under a refund reference, optionally naming the client. The
 * version is 1.2, with the order's version as the sub-version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderRefundRequestedEvent : BaseEvent
    {
        public OrderRefundRequestedEvent(Order order, Guid refundReference, Guid? clientId)
        {
            Order = order;
            RefundReference = refundReference;
            ClientId = clientId;
        }

        public OrderRefundRequestedEvent() { }

        [ProtoMember(1)]
        public Order Order { get; set; }
        
        [ProtoMember(2)]
        public Guid RefundReference { get; set; }
        
        /// <summary>
        /// Nullable; the constructor stores null when no client is given.
        /// </summary>
        [ProtoMember(3)]
        public Guid? ClientId { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 2);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Order is read when the sequence is enumerated, so it must be set by then.
            yield return Order.GetDtoVersion();
        }
    }
}
