/*
 * Holds one outlet's tax settings as an immutable value: the outlet it applies to, an optional
 * account, voucher tracking and five free-form custom strings. All values are set once through the
 * JSON constructor and stored as given, without checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Taxes;

public class OutletTaxSettings : IDto
{
    [JsonConstructor]
    public OutletTaxSettings(Guid id,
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
    /// Null when no account is linked for this outlet; Tax.GetAccountId returns it as is, and
    /// GetAccountIds skips it.
    /// </summary>
    public Guid? AccountId { get; }
    
    public VoucherTracking VoucherTracking { get; }

    public string? Custom1 { get; }

    public string? Custom2 { get; }

    public string? Custom3 { get; }

    public string? Custom4 { get; }

    public string? Custom5 { get; }
}
