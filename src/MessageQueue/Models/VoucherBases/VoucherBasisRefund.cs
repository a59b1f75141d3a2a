/*
 * Carries one refund tied to a voucher basis as a protobuf-net message. It records the refunded
 * order id, origin type, total amount, optional refund time and reference, and an
 * OrderPaymentStatuses status, plus the basis, outlet and voucher number it belongs to. The full
 * constructor copies arguments into properties, the empty one serves serializers, and
 * GetDtoVersion returns a fixed 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.VoucherBases
{
    [ProtoContract]
    public class VoucherBasisRefund : IMessageQueueDto
    {
        public VoucherBasisRefund(Guid id, DateTime created, DateTime modified, Guid orderId, OrderCreatedFromTypes fromType, Money totalAmount, DateTime? refundedAt, Guid? refundReference, OrderPaymentStatuses status, Guid voucherBasisId, Guid outletId, long voucherNumber)
        {
            Id = id;
            Created = created;
            Modified = modified;
            this.OrderId = orderId;
            FromType = fromType;
            TotalAmount = totalAmount;
            RefundedAt = refundedAt;
            RefundReference = refundReference;
            Status = status;
            VoucherBasisId = voucherBasisId;
            OutletId = outletId;
            VoucherNumber = voucherNumber;
        }
        public VoucherBasisRefund() { }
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
        /// <summary>
        /// Tags jump from 6 to 13, 14 and 15, then back to 8 to 10, and 7, 11 and 12 are not used
        /// in this class. protobuf-net allows such gaps as long as no number is shared between
        /// properties.
        /// </summary>
        [ProtoMember(13)]
        public DateTime? RefundedAt { get; set; }
        [ProtoMember(14)]
        public Guid? RefundReference { get; set; }
        [ProtoMember(15)]
        public OrderPaymentStatuses Status { get; set; }
        [ProtoMember(8)]
        public Guid VoucherBasisId { get; set; }
        [ProtoMember(9)]
        public Guid OutletId { get; set; }
        [ProtoMember(10)]
        public long VoucherNumber { get; set; }

        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
