/*
 * Immutable record of one refunded order line: the item id, refund status, quantity and amounts
 * with and without tax. It is compared by all five values. OrderRefundValues sums these entries
 * when their status is Refunded.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales.Orders
{
    [ProtoContract]
    public class OrderRefundItem : ValueObject<OrderRefundItem>
    {
        [ProtoMember(1)]
        public Guid OrderItemId { get; private set; }

        [ProtoMember(2)]
        public RefundStatuses RefundStatus { get; private set; }

        [ProtoMember(3)]
        public Quantity RefundQuantity { get; private set; }

        [ProtoMember(4)]
        public decimal RefundAmountInclTax { get; private set; }

        [ProtoMember(5)]
        public decimal RefundAmountExclTax { get; private set; }

        /// <summary>
        /// Both attributes let Newtonsoft and System.Text.Json build the object through this
        /// constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public OrderRefundItem(
            Guid orderItemId,
            RefundStatuses refundStatus,
            Quantity refundQuantity,
            decimal refundAmountInclTax,
            decimal refundAmountExclTax)
        {
            OrderItemId = orderItemId;
            RefundQuantity = refundQuantity;
            RefundAmountInclTax = refundAmountInclTax;
            RefundAmountExclTax = refundAmountExclTax;
            RefundStatus = refundStatus;
        }

        /// <summary>
        /// Parameterless constructor, left for serializers that fill the properties after creating
        /// the object.
        /// </summary>
        private OrderRefundItem() { }

        public override OrderRefundItem CopyOf()
        {
            // RefundQuantity may be null; the copy then keeps null. The other values are value
            // types and are copied as they are.
            return new OrderRefundItem(OrderItemId, RefundStatus, RefundQuantity?.CopyOf(), RefundAmountInclTax, RefundAmountExclTax);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return OrderItemId;
            yield return RefundStatus;
            yield return RefundQuantity;
            yield return RefundAmountInclTax;
            yield return RefundAmountExclTax;
        }
    }
}
