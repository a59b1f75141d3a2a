/*
 * Reports the outcome of syncing an order's invoice with an integration: the order ID, the result
 * type, the charge and an optional refund reference. It is at version 1.0 with no nested versioned
 * DTOs, so GetSubVersions returns an empty list.
 */
using Weltetor.Wildcat.Shared.Models.IntegrationLogs;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Orders
{
    [ProtoContract]
    public class OrderInvoiceSyncIntegrationResultEvent : BaseEvent
    {
        [JsonConstructor]
        public OrderInvoiceSyncIntegrationResultEvent(Guid orderId, TryResultTypes result, Charges charge, Guid? refundReference)
        {
            OrderId = orderId;
            Result = result;
            Charge = charge;
            RefundReference = refundReference;
        }

        public OrderInvoiceSyncIntegrationResultEvent()
        {
        }

        [ProtoMember(1)]
        public Guid OrderId { get; set; }

        [ProtoMember(2)]
        public TryResultTypes Result { get; set; }

        [ProtoMember(3)]
        public Charges Charge { get; set; }

        /// <summary>
        /// Stays null when the constructor receives no refund reference.
        /// </summary>
        [ProtoMember(4)]
        public Guid? RefundReference { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return new List<Version>();
        }
    }
}
