/*
 * Immutable record of the refund part of one payment. It holds the payment id, the refunded amount
 * with and without tip, the payment method and an alternative method, the status, and two external
 * strings. CopyOf rebuilds it from the same values, and equality compares all eight.
 * OrderRefundValues adds up RefundAmount and RefundAmountExclTip separately for payments whose
 * status is Refunded or PartlyRefunded.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales.Orders
{
    [ProtoContract]
    public class OrderRefundPayment : ValueObject<OrderRefundPayment>
    {
        [ProtoMember(1)]
        public Guid PaymentId { get; private set; }

        [ProtoMember(2)]
        public decimal RefundAmount { get; private set; }

        [ProtoMember(3)]
        public decimal RefundAmountExclTip { get; private set; }

        [ProtoMember(4)]
        public PaymentMethod PaymentMethod { get; private set; }

        [ProtoMember(5)]
        public OrderPaymentStatuses PaymentStatus { get; private set; }

        [ProtoMember(6)]
        public PaymentMethod AlternativePaymentMethod { get; private set; }

        [ProtoMember(7)]
        public string ExternalReference { get; private set; }

        [ProtoMember(8)]
        public string ExternalIdentifier { get; private set; }

        /// <summary>
        /// Both attributes let either JSON library construct the object through these named
        /// parameters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public OrderRefundPayment(
            Guid paymentId,
            decimal refundAmount,
            decimal refundAmountExclTip,
            PaymentMethod paymentMethod,
            OrderPaymentStatuses paymentStatus,
            PaymentMethod alternativePaymentMethod,
            string externalReference,
            string externalIdentifier)
        {
            PaymentId = paymentId;
            RefundAmount = refundAmount;
            PaymentMethod = paymentMethod;
            PaymentStatus = paymentStatus;
            AlternativePaymentMethod = alternativePaymentMethod;
            ExternalReference = externalReference;
            ExternalIdentifier = externalIdentifier;
            RefundAmountExclTip = refundAmountExclTip;
        }

        private OrderRefundPayment() { }

        /// <summary>
        /// The two PaymentMethod values are passed on as they are, without calling CopyOf on them.
        /// </summary>
        public override OrderRefundPayment CopyOf()
        {
            return new OrderRefundPayment(
                PaymentId,
                RefundAmount,
                RefundAmountExclTip,
                PaymentMethod,
                PaymentStatus,
                AlternativePaymentMethod,
                ExternalReference,
                ExternalIdentifier);
        }

        /// <summary>
        /// The two external strings take part in equality, so payments that differ only in
        /// reference text are not equal.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return PaymentId;
            yield return RefundAmount;
            yield return RefundAmountExclTip;
            yield return PaymentMethod;
            yield return PaymentStatus;
            yield return AlternativePaymentMethod;
            yield return ExternalReference;
            yield return ExternalIdentifier;
        }
    }
}
