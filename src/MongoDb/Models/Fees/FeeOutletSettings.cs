/*
 * Holds one outlet's settings for a Fee: an optional account, a VoucherTracking value and five
 * free custom strings. Fee's account lookups read OutletId and AccountId from these entries. The
 * System.Text.Json constructor sets all values once.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Fees;

public class FeeOutletSettings : IDto
{
    [JsonConstructor]
    public FeeOutletSettings(Guid id,
                             Guid outletId,
                             Guid? accountId,
                             VoucherTracking voucherTracking,
                             string custom1,
                             string custom2,
                             string custom3,
                             string custom4,
                             string custom5)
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
    
    public Guid Id { get; }

    public Guid OutletId { get; }
    
    /// <summary>
    /// Null means no account for this outlet, and Fee's lookups skip such entries instead of adding
    /// Guid.Empty.
    /// </summary>
    public Guid? AccountId  { get; }

    public VoucherTracking VoucherTracking { get; }

    public string Custom1 { get; }

    public string Custom2 { get; }
    
    public string Custom3 { get; }
    
    public string  Custom4 { get; }
    
    public string  Custom5 { get; }
}
