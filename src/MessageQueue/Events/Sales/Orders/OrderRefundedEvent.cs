/*
 * Confirms a refunded order together with its refund reference. The version is 3.0, and the
 * order's version is the sub-version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderRefundedEvent : BaseEvent
    {
        public OrderRefundedEvent(Order order, Guid refundReference)
        {
            Order = order;
            RefundReference = refundReference;
        }

        public OrderRefundedEvent() { }

        [ProtoMember(1)]
        public Order Order { get; set; }
        
        /// <summary>
        /// Uses the same refund reference field as the refund request, also under tag 2.
        /// </summary>
        [ProtoMember(2)]
        public Guid RefundReference { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(3, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Only the order adds a version; the reference is a plain Guid.
            yield return Order.GetDtoVersion();
        }
    }
}
