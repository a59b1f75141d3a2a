/*
 * Reports the result of refunding a wallet payment: the wallet, the optional order, the payment
 * transaction being refunded, the refund transaction if one was made, and an optional external
 * refund reference. Success is not stored but derived from the refund transaction ID. It is at DTO
 * version 1.1 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Wallets;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Wallets
{
    [ProtoContract]
    public class WalletRefundedEvent : BaseEvent
    {
        public WalletRefundedEvent(Wallet wallet, Guid? orderId, string paymentTransactionId, string? refundTransactionId, Guid? externalRefundReference)
        {
            Wallet = wallet;
            OrderId = orderId;
            PaymentTransactionId = paymentTransactionId;
            RefundTransactionId = refundTransactionId;
            ExternalRefundReference = externalRefundReference;
        }

        public WalletRefundedEvent()
        {
        }

        [ProtoMember(1)]
        public Wallet Wallet { get; set; }
        [ProtoMember(2)]
        public Guid? OrderId { get; set; }
        [ProtoMember(3)]
        public string PaymentTransactionId { get; set; }
        [ProtoMember(4)]
        public string? RefundTransactionId { get; set; }
        [ProtoMember(5)]
        public Guid? ExternalRefundReference { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, and it has no ProtoMember, so it is recomputed on
        /// every read. A null or empty RefundTransactionId such as "" gives false, and any
        /// non-empty ID gives true.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessful => !string.IsNullOrEmpty(RefundTransactionId);

        /// <summary>
        /// 1.0: Wallet, OrderId, PaymentTransactionId, RefundTransactionId, IsSuccessful
        /// 1.1: ExternalRefundReference
        /// </summary>
        public override Version GetDtoVersion()
        {
            return new Version(1, 1);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
