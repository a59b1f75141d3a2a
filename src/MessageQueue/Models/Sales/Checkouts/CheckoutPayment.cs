/*
 * Message-queue contract for one payment within a checkout: amount, tip, method, status, provider
 * and an optional correlation id, plus the list of transactions recorded against it. Newtonsoft
 * builds it through the marked constructor and protobuf-net through the private parameterless one.
 * The ten field numbers fix the wire layout, and GetDtoVersion reports 2.0.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts
{
    [ProtoContract]
    public class CheckoutPayment : IMessageQueueDto
    {
        [JsonConstructor]
        public CheckoutPayment(Guid id, DateTime created, DateTime modified, decimal amount, PaymentMethod method, CheckoutPaymentStatuses status, PaymentProviderType provider, Guid? xCorrelationId, List<CheckoutTransaction> transactions, decimal tipAmount)
        {
            Id = id;
            Created = created;
            Modified = modified;
            Amount = amount;
            Method = method;
            Status = status;
            Provider = provider;
            XCorrelationId = xCorrelationId;
            Transactions = transactions;
            TipAmount = tipAmount;
        }

        /// <summary>
        /// Private, so outside code must supply every value; the public setters still allow later
        /// changes.
        /// </summary>
        private CheckoutPayment()
        {   
        }

        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        /// <summary>
        /// TipAmount is held in its own field; nothing here relates it to Amount.
        /// </summary>
        [ProtoMember(4)]
        public decimal Amount { get; set; }
        [ProtoMember(5)]
        public PaymentMethod Method { get; set; }
        [ProtoMember(6)]
        public CheckoutPaymentStatuses Status { get; set; }
        [ProtoMember(7)]
        public PaymentProviderType Provider { get; set; }
        [ProtoMember(8)] 
        public Guid? XCorrelationId { get; set; }
        /// <summary>
        /// Each entry is a CheckoutTransaction with its own type and status.
        /// </summary>
        [ProtoMember(9)]
        public List<CheckoutTransaction> Transactions { get; set; }
        [ProtoMember(10)]
        public decimal TipAmount { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(2, 0);
        }
    }
}
