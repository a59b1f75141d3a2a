/*
 * Reports a changed payment on an order, carrying the order id, the order currency, the updated
 * payment and the payment method it replaced. The version is 2.0, and the payment's version is the
 * only sub-version.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderPaymentUpdatedEvent : BaseEvent
    {
        public OrderPaymentUpdatedEvent() { }

        public OrderPaymentUpdatedEvent(Guid orderId, CurrencyCode orderCurrency, OrderPayment payment, PaymentMethod oldPaymentMethod)
        {
            OrderId = orderId;
            OrderCurrency = orderCurrency;
            Payment = payment;
            OldPaymentMethod = oldPaymentMethod;
        }

        [ProtoMember(1)]
        public Guid OrderId { get; set; }
        
        [ProtoMember(2)]
        public CurrencyCode OrderCurrency { get; set; }
        
        [ProtoMember(3)]
        public OrderPayment Payment { get; set; }
        
        /// <summary>
        /// Holds the method as it was before the change, stored exactly as passed.
        /// </summary>
        [ProtoMember(4)]
        public PaymentMethod OldPaymentMethod { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(2, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Only Payment contributes a version; CurrencyCode and PaymentMethod add none.
            yield return Payment.GetDtoVersion();
        }
    }
}
