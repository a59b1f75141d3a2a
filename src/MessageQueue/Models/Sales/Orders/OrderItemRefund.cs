/*
 * Records one refund against an order item as a small protobuf-net message stored in
 * OrderItem.Refunds, with the refunded quantity, its status and a Guid reference.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    [ProtoContract]
    public class OrderItemRefund(
        Guid id,
        Quantity quantity,
        RefundStatuses status,
        Guid refundReference) : IMessageQueueDto, IVersionableDto
    {
        public OrderItemRefund() : this(
            default,
            default!,
            default,
            default) { }

        [ProtoMember(1)] public Guid Id { get; set; } = id;
        [ProtoMember(2)] public Quantity Quantity { get; set; } = quantity;
        [ProtoMember(3)] public RefundStatuses Status { get; set; } = status;
        [ProtoMember(4)] public Guid RefundReference { get; set; } = refundReference;

        /// <summary>
        /// Reports 1.0, independent of the 3.1 reported by the OrderItem that contains it.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(1, 0);
        }
    }
}
