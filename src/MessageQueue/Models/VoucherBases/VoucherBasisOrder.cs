/*
 * Carries one order that belongs to a voucher basis as a protobuf-net message. It links the order
 * back through VoucherBasisId, OutletId and VoucherNumber, and records its total, origin type,
 * creation time, payment method type and an optional reference number. The full constructor copies
 * arguments straight into properties, the empty one serves serializers, and GetDtoVersion returns
 * a fixed 1.1.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Sales.Orders;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.VoucherBases
{
    [ProtoContract]
    public class VoucherBasisOrder : IMessageQueueDto
    {
        public VoucherBasisOrder(Guid id, DateTime created, DateTime modified, Guid orderId, OrderCreatedFromTypes fromType, Money totalAmount, DateTime orderCreated, VoucherOrderPaymentMethodTypes paymentMethodTypes, long? referenceNumber, Guid voucherBasisId, Guid outletId, long voucherNumber)
        {
            Id = id;
            Created = created;
            Modified = modified;
            this.OrderId = orderId;
            FromType = fromType;
            TotalAmount = totalAmount;
            OrderCreated = orderCreated;
            PaymentMethodTypes = paymentMethodTypes;
            ReferenceNumber = referenceNumber;
            VoucherBasisId = voucherBasisId;
            OutletId = outletId;
            VoucherNumber = voucherNumber;
        }

        public VoucherBasisOrder() { }
        [ProtoMember(1)]
        public Guid Id { get; set; }
        [ProtoMember(2)]
        public DateTime Created { get; set; }
        [ProtoMember(3)]
        public DateTime Modified { get; set; }
        [ProtoMember(4)]
        public Guid OrderId { get; set; }
        [ProtoMember(5)]
        public OrderCreatedFromTypes FromType { get; set; }
        [ProtoMember(6)]
        public Money TotalAmount { get; set; }
        [ProtoMember(7)]
        public DateTime OrderCreated { get; set; }
        /// <summary>
        /// Tags 11 and 12 appear above 8 to 10 in the source. protobuf-net matches members by
        /// number, so source order does not affect the encoding, but no number may be reused for a
        /// different property.
        /// </summary>
        [ProtoMember(11)]
        public VoucherOrderPaymentMethodTypes PaymentMethodTypes { get; set; }
        /// <summary>
        /// Nullable, so an order without a reference number stays distinct from one whose number is
        /// 0.
        /// </summary>
        [ProtoMember(12)]
        public long? ReferenceNumber { get; set; }
        [ProtoMember(8)]
        public Guid VoucherBasisId { get; set; }
        [ProtoMember(9)]
        public Guid OutletId { get; set; }
        [ProtoMember(10)]
        public long VoucherNumber { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(1, 1);
        }
    }
}
