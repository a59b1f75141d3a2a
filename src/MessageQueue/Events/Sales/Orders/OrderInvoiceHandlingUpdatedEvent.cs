/*
 * Announces that an order's invoice handling status changed, carrying the whole order with the
 * status before and after the change. Json.NET uses the JsonConstructor overload, and the empty
 * constructor lets a serializer create a blank instance. The event's own DTO version is 1.0, and
 * its only sub-version is the nested order's version.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;
using Weltetor.Wildcat.Shared.Models.Sales.Orders;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderInvoiceHandlingUpdatedEvent : BaseEvent
    {
        [JsonConstructor]
        public OrderInvoiceHandlingUpdatedEvent(Order order, InvoiceHandlingStatuses previousInvoiceHandlingStatus, InvoiceHandlingStatuses newInvoiceHandlingStatus)
        {
            Order = order;
            PreviousInvoiceHandlingStatus = previousInvoiceHandlingStatus;
            NewInvoiceHandlingStatus = newInvoiceHandlingStatus;
        }

        public OrderInvoiceHandlingUpdatedEvent()
        {
        }

        [ProtoMember(1)]
        public Order Order { get; set; }

        [ProtoMember(2)]
        public InvoiceHandlingStatuses PreviousInvoiceHandlingStatus { get; set; }

        [ProtoMember(3)]
        public InvoiceHandlingStatuses NewInvoiceHandlingStatus { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            // Evaluated lazily, so the order's version is read only when the sequence is
            // enumerated. Order must be set by then.
            yield return Order.GetDtoVersion();
        }
    }
}
