/*
 * Groups one refund under a reference id, with its item lines and payment lines. It derives
 * quantity and money totals from entries that have a refunded status. The totals are computed on
 * every read and marked JsonIgnore, so they are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales.Orders
{
    [ProtoContract]
    public class OrderRefundValues : ValueObject<OrderRefundValues>
    {
        [ProtoMember(1)]
        public Guid RefundReference { get; private set; }

        [ProtoMember(2)]
        public List<OrderRefundItem> RefundItems { get; private set; }

        [ProtoMember(3)]
        public List<OrderRefundPayment> RefundPayments { get; private set; }

        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public OrderRefundValues(Guid refundReference, List<OrderRefundItem> refundItems, List<OrderRefundPayment> refundPayments)
        {
            RefundReference = refundReference;
            RefundItems = refundItems;
            RefundPayments = refundPayments;
        }
        private OrderRefundValues() { }

        /// <summary>
        /// Only items with status Refunded count, and the sum starts at Quantity.Zero. For example,
        /// refunded quantities 2 and 1 plus a third item of 5 with another status give 3.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public Quantity TotalRefundedQuantity => RefundItems
            .Where(ri => ri.RefundStatus == RefundStatuses.Refunded)
            .Select(ri => ri.RefundQuantity)
            .Aggregate(Quantity.Zero, (x, y) => x + y);

        /// <summary>
        /// Payments count when their status is Refunded or PartlyRefunded. Each decimal
        /// RefundAmount is added onto a running Money that starts at Money.Zero(), so an empty list
        /// gives zero.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public Money TotalPaymentRefundedAmount => RefundPayments
            .Where(rp => rp.PaymentStatus == OrderPaymentStatuses.Refunded || rp.PaymentStatus == OrderPaymentStatuses.PartlyRefunded)
            .Select(rp => rp.RefundAmount)
            .Aggregate(Money.Zero(), (x, y) => x + y);

        /// <summary>
        /// Uses the same filter as the total above, but sums RefundAmountExclTip instead of
        /// RefundAmount.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public Money TotalPaymentRefundedAmountExclTip => RefundPayments
            .Where(rp => rp.PaymentStatus == OrderPaymentStatuses.Refunded || rp.PaymentStatus == OrderPaymentStatuses.PartlyRefunded)
            .Select(rp => rp.RefundAmountExclTip)
            .Aggregate(Money.Zero(), (x, y) => x + y);

        /// <summary>
        /// RefundItems must be non-null here, because the LINQ chain is called on it directly.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public Money TotalRefundedAmountInclTax => RefundItems
            .Where(ri => ri.RefundStatus == RefundStatuses.Refunded)
            .Select(ri => ri.RefundAmountInclTax)
            .Aggregate(Money.Zero(), (x, y) => x + y);

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public Money TotalRefundedAmountExclTax => RefundItems
            .Where(ri => ri.RefundStatus == RefundStatuses.Refunded)
            .Select(ri => ri.RefundAmountExclTax)
            .Aggregate(Money.Zero(), (x, y) => x + y);

        /// <summary>
        /// A null list stays null in the copy, and null entries inside a list stay null.
        /// </summary>
        public override OrderRefundValues CopyOf()
        {
            return new OrderRefundValues(
                RefundReference,
                RefundItems?.Select(ri => ri?.CopyOf()).ToList(),
                RefundPayments?.Select(rp => rp?.CopyOf()).ToList());
        }

        /// <summary>
        /// The lists are flattened entry by entry, so equality depends on entry order. A null list
        /// contributes nothing to the sequence.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return RefundReference;

            if (RefundItems != null)
            {
                foreach (var refundItem in RefundItems)
                {
                    yield return refundItem;
                }
            }

            if (RefundPayments != null)
            {
                foreach (var refundPayment in RefundPayments)
                {
                    yield return refundPayment;
                }
            }
        }
    }
}
