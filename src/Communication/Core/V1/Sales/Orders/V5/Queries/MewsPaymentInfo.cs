/*
 * Carries one payment link to an external guest system as a protobuf contract. The public
 * constructor maps its mews-prefixed arguments onto shorter property names. The private
 * constructor serves deserialization, and each numbered member is then set through its private
 * setter.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

/// <summary>
/// protobuf-net reads and writes only the members tagged with ProtoMember; untagged members would
/// not travel on the wire.
/// </summary>
[ProtoContract]
public class MewsPaymentInfo
{
    /// <summary>
    /// mewsRefundOrderIds is stored as passed, so a null argument leaves RefundOrderIds null.
    /// </summary>
    public MewsPaymentInfo(MewsInfoTypes type, Guid? resourceId, string resourceName, Guid? reservationId, string reservationNumber, Guid mewsCustomerId, string mewsCustomerFirstName, string mewsCustomerLastName, Guid mewsOrderId, List<Guid> mewsRefundOrderIds, DateTime created, DateTime modified)
    {
        Type = type;
        ResourceId = resourceId;
        ResourceName = resourceName;
        ReservationId = reservationId;
        ReservationNumber = reservationNumber;
        CustomerId = mewsCustomerId;
        CustomerFirstName = mewsCustomerFirstName;
        CustomerLastName = mewsCustomerLastName;
        OrderId = mewsOrderId;
        RefundOrderIds = mewsRefundOrderIds;
        Created = created;
        Modified = modified;
    }

    /// <summary>
    /// Starting with an empty list means a message that carries no refund ids still yields an empty
    /// RefundOrderIds rather than null.
    /// </summary>
    private MewsPaymentInfo()
    {
        RefundOrderIds = new List<Guid>();
    }

    /// <summary>
    /// The tag numbers 1 to 12 identify fields in already-serialized data, so renumbering or
    /// reusing them changes how existing messages read back.
    /// </summary>
    [ProtoMember(1)]
    public MewsInfoTypes Type { get; private set; }
    [ProtoMember(2)]
    public Guid? ResourceId { get; private set; }
    [ProtoMember(3)]
    public string ResourceName { get; private set; }
    [ProtoMember(4)]
    public Guid? ReservationId { get; private set; }
    [ProtoMember(5)]
    public string ReservationNumber { get; private set; }
    [ProtoMember(6)]
    public Guid CustomerId { get; private set; }
    [ProtoMember(7)]
    public string CustomerFirstName { get; private set; }
    [ProtoMember(8)]
    public string CustomerLastName { get; private set; }
    [ProtoMember(9)]
    public Guid OrderId { get; private set; }
    [ProtoMember(10)]
    public List<Guid> RefundOrderIds { get; private set; }
    [ProtoMember(11)]
    public DateTime Created { get; private set; }
    [ProtoMember(12)]
    public DateTime Modified { get; private set; }
}
