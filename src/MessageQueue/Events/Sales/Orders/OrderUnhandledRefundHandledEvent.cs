/*
 * Marks a refund on an order as handled, identifying the order, the payment, the refund reference
 * and the payment method. The version is 1.1, and there are no sub-versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderUnhandledRefundHandledEvent : BaseEvent
    {
        /// <summary>
        /// All four values are required, and the Guid ids are stored without checks, so Guid.Empty
        /// passes through.
        /// </summary>
        public OrderUnhandledRefundHandledEvent(Guid orderId, Guid paymentId, Guid refundReference, PaymentMethod paymentMethod)
        {
            OrderId = orderId;
            PaymentId = paymentId;
            RefundReference = refundReference;
            PaymentMethod = paymentMethod;
        }

        public OrderUnhandledRefundHandledEvent() { }

        [ProtoMember(1)]
        public Guid OrderId { get; set; }
        
        [ProtoMember(2)]
        public Guid PaymentId { get; set; }
        
        [ProtoMember(3)]
        public Guid RefundReference { get; set; }
        
        /// <summary>
        /// PaymentMethod is a value object stored as passed.
        /// </summary>
        [ProtoMember(4)]
        public PaymentMethod PaymentMethod { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 1);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Returns an empty sequence, because PaymentMethod is not asked for a version.
            return Enumerable.Empty<Version>();
        }
    }
}
