/*
 * Carries one refund entry of an order item as a protobuf message; OrderItemModel.Refunds holds a
 * list of these.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class OrderItemRefundModel
{
    public OrderItemRefundModel(Guid id,
        decimal quantity,
        RefundStatuses status,
        Guid refundReference,
        Guid orderItemId)
    {
        Id = id;
        Quantity = quantity;
        Status = status;
        RefundReference = refundReference;
        OrderItemId = orderItemId;
    }

    /// <summary>
    /// Public, unlike the other models' parameterless constructors, so any code can create an entry
    /// whose Guids are Guid.Empty, Quantity is 0 and Status is the enum's default value.
    /// </summary>
    public OrderItemRefundModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public decimal Quantity { get; private set; }

    [ProtoMember(3)]
    public RefundStatuses Status { get; private set; }

    [ProtoMember(4)]
    public Guid RefundReference { get; private set; }

    [ProtoMember(5)]
    public Guid OrderItemId { get; private set; }
}
