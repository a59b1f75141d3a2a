/*
 * Holds the payment link to the external guest system for a check. It uses string ids where the
 * protobuf query model uses Guids, and it keeps the refund order list non-null through both
 * constructors.
 */
using Weltetor.Wildcat.Shared.Enums;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

public class CheckPaymentMewsInfo
{
    public CheckPaymentMewsInfo(MewsInfoTypes type, string resourceId, string resourceName, string mewsCustomerId, string mewsCustomerFirstName, string mewsCustomerLastName, string mewsOrderId, List<string> mewsRefundOrderIds)
    {
        Type = type;
        ResourceId = resourceId;
        ResourceName = resourceName;
        MewsCustomerId = mewsCustomerId;
        MewsCustomerFirstName = mewsCustomerFirstName;
        MewsCustomerLastName = mewsCustomerLastName;
        MewsOrderId = mewsOrderId;
        // A null argument becomes an empty list, so readers can enumerate MewsRefundOrderIds
        // without a null check after construction.
        MewsRefundOrderIds = mewsRefundOrderIds ?? new List<string>();
    }

    public CheckPaymentMewsInfo()
    {
        // The list is still exposed through a public setter, so later code can assign null.
        MewsRefundOrderIds = new List<string>();
    }

    public MewsInfoTypes Type { get; set; }
    public string ResourceId { get; set; }
    public string ResourceName { get; set; }
    public string MewsCustomerId { get; set; }
    public string MewsCustomerFirstName { get; set; }
    public string MewsCustomerLastName { get; set; }
    public string MewsOrderId { get; set; }
    public List<string> MewsRefundOrderIds { get; set; }
}
