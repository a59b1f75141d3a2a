/*
 * Holds one product group's settings for a single outlet: an optional account, a VoucherTracking
 * value and five free custom text fields, all copied unchanged by the constructor.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.ProductGroups;

using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

public class ProductGroupOutletSettings
{
    public ProductGroupOutletSettings(Guid id, Guid outletId, Guid? accountId, VoucherTracking voucherTracking,
        string custom1, string custom2, string custom3, string custom4, string custom5)
    {
        Id = id;
        OutletId = outletId;
        AccountId = accountId;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
    }
    
    /// <summary>
    /// Leaves all properties at their defaults until they are set.
    /// </summary>
    public ProductGroupOutletSettings()
    {
    }

    public Guid Id { get; set; }
    public Guid OutletId { get; set; }
    /// <summary>
    /// Nullable, so a setting may name no account.
    /// </summary>
    public Guid? AccountId { get; set; }
    public VoucherTracking VoucherTracking { get; set; }
    public string Custom1 { get; set; }
    public string Custom2 { get; set; }
    public string Custom3 { get; set; }
    public string Custom4 { get; set; }
    public string Custom5 { get; set; }
}
