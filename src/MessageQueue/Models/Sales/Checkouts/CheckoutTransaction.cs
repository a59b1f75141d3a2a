/*
 * Message-queue contract for one transaction of a checkout payment, found in
 * CheckoutPayment.Transactions. The constructor sets only identity, timestamps, type and status.
 * The provider code and data, notification flag, provider transaction id and additional data come
 * only through their setters. GetDtoVersion reports 2.0.
 */
using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts
{
    [ProtoContract]
    public class CheckoutTransaction : IMessageQueueDto
    {
        [JsonConstructor]
        public CheckoutTransaction(Guid id, DateTime created, DateTime modified, CheckoutTransactionTypes type, CheckoutTransactionStatuses status)
        {
            Id = id;
            Created = created;
            Modified = modified;
            Type = type;
            Status = status;
        }

        private CheckoutTransaction()
        {
        }

        [ProtoMember(1)] 
        public Guid Id { get; set; }
        [ProtoMember(2)] 
        public DateTime Created { get; set; }
        [ProtoMember(3)] 
        public DateTime Modified { get; set; }
        [ProtoMember(4)] 
        public CheckoutTransactionTypes Type { get; set; }
        [ProtoMember(5)] 
        public CheckoutTransactionStatuses Status { get; set; }
        /// <summary>
        /// Members 6 to 10 stay null or false after the constructor runs. Json.NET sets them from
        /// matching JSON properties after calling the marked constructor, and protobuf-net sets
        /// them by field number.
        /// </summary>
        [ProtoMember(6)] 
        public string? PaymentProviderCode { get; set; }
        [ProtoMember(7)] 
        public string? PaymentProviderData { get; set; }
        [ProtoMember(8)] 
        public bool NotificationReceived { get; set; }
        [ProtoMember(9)] 
        public string? ProviderTransactionId { get; set; }
        [ProtoMember(10)] 
        public string? ProviderAdditionalData { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(2, 0);
        }
    }
}
