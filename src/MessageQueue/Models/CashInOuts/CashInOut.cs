/*
 * Protobuf-serializable record of a cash movement at an outlet, carried over the message queue. It
 * holds an out amount with its time, an optional in amount with its time, the client and tenant
 * user, the store name, an optional date, product or service text and a total that includes tax.
 * The empty constructor lets serializers create an instance and fill it through the setters.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.CashInOuts
{
    [ProtoContract]
    public class CashInOut : Dtos.IMessageQueueDto, Dtos.IVersionableDto
    {
        /// <summary>
        /// Only copies its arguments; nothing checks that the amounts are set or that the times are
        /// in order.
        /// </summary>
        public CashInOut(Guid id, DateTime created, DateTime modified, Guid outletId, ValueObjects.Money outAmount, DateTime outAmountAddedAt, ValueObjects.Money inAmount, DateTime? inAmountAddedAt, Guid clientId, Guid tenantUserId, string storeName, DateTime? date, string productsServices, ValueObjects.Money totalInclTax)
        {
            Id = id;
            Created = created;
            Modified = modified;
            OutletId = outletId;
            OutAmount = outAmount;
            OutAmountAddedAt = outAmountAddedAt;
            InAmount = inAmount;
            InAmountAddedAt = inAmountAddedAt;
            ClientId = clientId;
            TenantUserId = tenantUserId;
            StoreName = storeName;
            Date = date;
            ProductsServices = productsServices;
            TotalInclTax = totalInclTax;
        }

        public CashInOut()
        {
        }

        /// <summary>
        /// Tags 1 to 14 are the wire field numbers; renumbering or reusing one breaks reading
        /// messages already written.
        /// </summary>
        [ProtoMember(1)]
        public Guid Id { get; set; }
        
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        
        [ProtoMember(4)]
        public Guid OutletId { get; set; }
        
        /// <summary>
        /// ValueObjects.Money is written as a nested value under this tag, so its own serialized
        /// form is part of this message's format.
        /// </summary>
        [ProtoMember(5)]
        public ValueObjects.Money OutAmount { get; set; }
        
        [ProtoMember(6)]
        public DateTime OutAmountAddedAt { get; set; }
        
        [ProtoMember(7)]
        public ValueObjects.Money InAmount { get; set; }
        
        /// <summary>
        /// Nullable, unlike OutAmountAddedAt, so this time may be absent while the out time is
        /// always present.
        /// </summary>
        [ProtoMember(8)]
        public DateTime? InAmountAddedAt { get; set; }
        
        [ProtoMember(9)]
        public Guid ClientId { get; set; }
        
        [ProtoMember(10)]
        public Guid TenantUserId { get; set; }
        
        [ProtoMember(11)]
        public string StoreName { get; set; }
        
        [ProtoMember(12)]
        public DateTime? Date { get; set; }
        
        [ProtoMember(13)]
        public string ProductsServices { get; set; }
        
        [ProtoMember(14)]
        public ValueObjects.Money TotalInclTax { get; set; }

        /// <summary>
        /// Reports a fixed schema version of 1.0 for this DTO.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
