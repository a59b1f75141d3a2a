/*
 * Carries obsolete Mews details of a payment: the info type, a resource id and name, the Mews
 * customer's id and name, the Mews order id, and its refund order ids. Both constructors ensure
 * the refund id list starts non-null.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using JetBrains.Annotations;
using ProtoBuf;

#endregion

[ProtoContract]
[Obsolete("Mews is no longer supported")]
public class OrderPaymentMewsInfo : IMessageQueueDto
{
    public OrderPaymentMewsInfo(
        MewsInfoTypes type,
        string resourceId,
        string resourceName,
        string mewsCustomerId,
        string mewsCustomerFirstName,
        string mewsCustomerLastName,
        string mewsOrderId,
        List<string> mewsRefundOrderIds)
    {
        Type = type;
        ResourceId = resourceId;
        ResourceName = resourceName;
        MewsCustomerId = mewsCustomerId;
        MewsCustomerFirstName = mewsCustomerFirstName;
        MewsCustomerLastName = mewsCustomerLastName;
        MewsOrderId = mewsOrderId;
        // A null argument becomes an empty list, so readers can iterate MewsRefundOrderIds without
        // a null check.
        MewsRefundOrderIds = mewsRefundOrderIds ?? [];
    }

    /// <summary>
    /// Protobuf-net builds instances through this constructor and adds entries only when tag 8
    /// carries values. A message with no refund ids therefore still yields an empty list rather
    /// than null.
    /// </summary>
    [UsedImplicitly]
    public OrderPaymentMewsInfo()
    {
        MewsRefundOrderIds = [];
    }

    [ProtoMember(1)]
    public MewsInfoTypes Type { get; set; }

    [ProtoMember(2)]
    public string ResourceId { get; set; }

    [ProtoMember(3)]
    public string ResourceName { get; set; }

    [ProtoMember(4)]
    public string MewsCustomerId { get; set; }

    [ProtoMember(5)]
    public string MewsCustomerFirstName { get; set; }

    [ProtoMember(6)]
    public string MewsCustomerLastName { get; set; }

    [ProtoMember(7)]
    public string MewsOrderId { get; set; }

    [ProtoMember(8)]
    public List<string> MewsRefundOrderIds { get; set; }

    public Version GetDtoVersion() => new(1, 6);
}
