/*
 * Holds a sale's loyalty state: provider type, customer, new-customer flag, purchase confirmation,
 * redeem codes and keys, per-id value summaries for codes, keys and deals, and per-line-item
 * discounts. Each collection is a private list shown to callers only as a read-only view, and only
 * this class's methods change it. The Add*Summary methods and AddLineItemDiscount build an item,
 * store it and return that same instance, so a caller can adjust its value in place later. Update
 * replaces the provider, customer and code and key lists, while RemoveCustomer strips customer
 * data only for the Como provider.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Loyalty;

public class LoyaltyMetadata : IMetadata
{
    /// <summary>
    /// Readonly: once a constructor sets these lists, they are changed in place and never replaced.
    /// </summary>
    private readonly List<LoyaltySummary> _redeemCodeSummary;
    private readonly List<LoyaltySummary> _redeemKeySummary;
    private readonly List<LoyaltySummary> _dealSummary;
    private readonly List<LineItemDiscount> _lineItemDiscounts;
    /// <summary>
    /// Not readonly, unlike the lists above, because Update swaps in the caller's lists.
    /// </summary>
    private List<string> _redeemCodes;
    private List<string> _redeemKeys;

    /// <summary>
    /// Null lists from the payload become empty, so every collection is non-null after
    /// deserialization.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public LoyaltyMetadata(LoyaltyProviderType loyaltyProviderType, 
        CustomerSlimInfo customerInfo,
        bool isNewCustomer,
        string purchaseConfirmation,
        List<string> redeemCodes,
        List<string> redeemKeys,
        List<LoyaltySummary> redeemCodeSummary,
        List<LoyaltySummary> redeemKeySummary,
        List<LoyaltySummary> dealSummary,
        List<LineItemDiscount> lineItemDiscounts)
    {
        LoyaltyProviderType = loyaltyProviderType;
        CustomerInfo = customerInfo;
        IsNewCustomer = isNewCustomer;
        PurchaseConfirmation = purchaseConfirmation;
        _redeemCodes = redeemCodes ?? [];
        _redeemKeys = redeemKeys ?? [];
        _redeemCodeSummary = redeemCodeSummary ?? [];
        _redeemKeySummary = redeemKeySummary ?? [];
        _dealSummary = dealSummary ?? [];
        _lineItemDiscounts = lineItemDiscounts ?? [];
    }

    /// <summary>
    /// Sets only the code and key lists, so the summary and line-item discount lists and
    /// PurchaseConfirmation stay null here. RemoveCustomer's null-conditional Clear calls tolerate
    /// that.
    /// </summary>
    public LoyaltyMetadata(LoyaltyProviderType loyaltyProviderType,
        CustomerSlimInfo customerInfo,
        bool isNewCustomer,
        List<string> redeemCodes,
        List<string> redeemKeys)
    {
        LoyaltyProviderType = loyaltyProviderType;
        CustomerInfo = customerInfo;
        IsNewCustomer = isNewCustomer;
        _redeemCodes = redeemCodes ?? [];
        _redeemKeys = redeemKeys ?? [];
    }

    /// <summary>
    /// Starts all six collections empty.
    /// </summary>
    public LoyaltyMetadata(LoyaltyProviderType loyaltyProviderType,
        CustomerSlimInfo customerInfo,
        bool isNewCustomer,
        string purchaseConfirmation)
    {
        LoyaltyProviderType = loyaltyProviderType;
        CustomerInfo = customerInfo;
        IsNewCustomer = isNewCustomer;
        PurchaseConfirmation = purchaseConfirmation;
        _redeemCodes = new();
        _redeemKeys = new();
        _redeemCodeSummary = new();
        _redeemKeySummary = new();
        _dealSummary = new();
        _lineItemDiscounts = new();
    }


    public LoyaltyProviderType LoyaltyProviderType { get; private set; }
    public CustomerSlimInfo? CustomerInfo { get; private set; }
    public bool IsNewCustomer { get; private set; }
    public string PurchaseConfirmation { get; private set; }
    /// <summary>
    /// The views wrap the lists themselves, so later Add and Remove calls show through any view a
    /// caller already holds.
    /// </summary>
    public IReadOnlyCollection<string>? RedeemCodes => _redeemCodes;
    public IReadOnlyCollection<string>? RedeemKeys => _redeemKeys;
    public IReadOnlyCollection<LoyaltySummary>? RedeemCodeSummary => _redeemCodeSummary;
    public IReadOnlyCollection<LoyaltySummary>? RedeemKeySummary => _redeemKeySummary;
    public IReadOnlyCollection<LoyaltySummary>? DealSummary => _dealSummary;
    public IReadOnlyCollection<LineItemDiscount>? LineItemDiscounts => _lineItemDiscounts;

    /// <summary>
    /// Takes the passed code and key lists as they are, with null becoming empty. The purchase
    /// confirmation, all summaries and the line-item discounts are kept unchanged.
    /// </summary>
    public void Update(LoyaltyProviderType type, CustomerSlimInfo customerInfo,
        bool isNewCustomer, List<string> redeemCodes, List<string> redeemKeys)
    {
        LoyaltyProviderType = type;
        CustomerInfo = customerInfo;
        IsNewCustomer = isNewCustomer;
        _redeemCodes = redeemCodes ?? [];
        _redeemKeys = redeemKeys ?? [];
    }

    /// <summary>
    /// Acts only for the Como provider: it clears the customer, resets the new-customer flag and
    /// empties the redeem keys and their summaries. Redeem codes, code summaries, deals and
    /// line-item discounts are left alone. For any other provider nothing changes.
    /// </summary>
    public void RemoveCustomer()
    {
        if (LoyaltyProviderType == LoyaltyProviderType.Como)
        {
            CustomerInfo = null;
            IsNewCustomer = false;
            // The ?. lets a list left null by the five-argument constructor pass without throwing.
            _redeemKeys?.Clear();
            _redeemKeySummary?.Clear();
        }
    }

    public void AddRedeemCode(string code)
    {
        _redeemCodes.Add(code);
    }

    public void RemoveRedeemCode(string code)
    {
        // List.Remove drops only the first equal entry. A code that was added twice needs two
        // calls to remove.
        _redeemCodes.Remove(code);
    }

    public void AddRedeemKey(string key)
    {
        _redeemKeys.Add(key);
    }

    public void RemoveRedeemKey(string key)
    {
        _redeemKeys.Remove(key);
    }

    /// <summary>
    /// Entries are not merged by id, so a second call with the same id appends another summary.
    /// </summary>
    public LoyaltySummary AddRedeemCodeSummary(string id, decimal value)
    {
        var redeemCodeSummary = new LoyaltySummary(id, value);
        _redeemCodeSummary.Add(redeemCodeSummary);

        return redeemCodeSummary;
    }

    /// <summary>
    /// Matching uses LoyaltySummary.Equals, so the first entry with the same id and value is
    /// removed, even if it is not the instance passed.
    /// </summary>
    public void RemoveRedeemCodeSummary(LoyaltySummary loyaltySummary)
    {
        _redeemCodeSummary.Remove(loyaltySummary);
    }

    public void ClearRedeemCodeSummary()
    {
        _redeemCodeSummary.Clear();
    }

    public LoyaltySummary AddRedeemKeySummary(string id, decimal value)
    {
        var redeemKeySummary = new LoyaltySummary(id, value);
        _redeemKeySummary.Add(redeemKeySummary);

        return redeemKeySummary;
    }

    public void RemoveRedeemKeySummary(LoyaltySummary loyaltySummary)
    {
        _redeemKeySummary.Remove(loyaltySummary);
    }

    public void ClearRedeemKeySummary()
    {
        _redeemKeySummary.Clear();
    }

    public LoyaltySummary AddDealSummary(string id, decimal value)
    {
        var dealSummary = new LoyaltySummary(id, value);
        _dealSummary.Add(dealSummary);

        return dealSummary;
    }

    public void RemoveDealSummary(LoyaltySummary loyaltySummary)
    {
        _dealSummary.Remove(loyaltySummary);
    }

    public void ClearDealSummary()
    {
        _dealSummary.Clear();
    }

    /// <summary>
    /// The new discount has no order line item id until SetOrderLineItemId is called on the
    /// returned instance.
    /// </summary>
    public LineItemDiscount AddLineItemDiscount(string saleLineItemId, decimal discountValue, 
        LoyaltyLineItemTypes loyaltyLineItemType)
    {
        var lineItemDiscount = new LineItemDiscount(saleLineItemId, 
            discountValue, 
            loyaltyLineItemType);
        _lineItemDiscounts.Add(lineItemDiscount);

        return lineItemDiscount;
    }

    /// <summary>
    /// Matching uses LineItemDiscount.Equals, so the first entry with the same ids, value and type
    /// is removed.
    /// </summary>
    public void RemoveLineItemDiscount(LineItemDiscount item)
    {
        _lineItemDiscounts.Remove(item);
    }

    public void ClearLineItemDiscounts()
    {
        _lineItemDiscounts.Clear();
    }

    public void SetPurchaseConfirmation(string purchaseConfirmation)
    {
        PurchaseConfirmation = purchaseConfirmation;
    }

    /// <summary>
    /// Collections are compared element by element in order, so codes [a, b] and [b, a] make two
    /// instances unequal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return (obj is LoyaltyMetadata loyaltyMetadata) &&
            loyaltyMetadata.RedeemCodes.SequenceEqual(RedeemCodes) &&
            loyaltyMetadata.RedeemKeys.SequenceEqual(RedeemKeys) &&
            loyaltyMetadata.LoyaltyProviderType.Equals(LoyaltyProviderType) &&
            loyaltyMetadata.CustomerInfo.Equals(CustomerInfo) &&
            loyaltyMetadata.IsNewCustomer.Equals(IsNewCustomer) &&
            loyaltyMetadata.RedeemCodeSummary.SequenceEqual(RedeemCodeSummary) &&
            loyaltyMetadata.RedeemKeySummary.SequenceEqual(RedeemKeySummary) &&
            loyaltyMetadata.DealSummary.SequenceEqual(DealSummary) &&
            loyaltyMetadata.LineItemDiscounts.SequenceEqual(LineItemDiscounts) &&
            loyaltyMetadata.PurchaseConfirmation.Equals(PurchaseConfirmation);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetMetadataType()
    {
        return "Loyalty";
    }
}

/// <summary>
/// An id paired with a decimal value that can be shifted or replaced in place. For example, 10
/// after IncreaseValue(5) is 15, and after DecreaseValue(20) it is -5. Equals requires both the id
/// and the value to match.
/// </summary>
public class LoyaltySummary
{
    [Newtonsoft.Json.JsonConstructor]
    public LoyaltySummary(string id, decimal value)
    {
        Id = id;
        Value = value;
    }

    public string Id { get; }
    public decimal Value { get; private set; }

    public override bool Equals(object? obj)
    {
        return (obj is LoyaltySummary loyaltySummary) && 
            loyaltySummary.Id.Equals(Id) && loyaltySummary.Value.Equals(Value);
    }

    public void IncreaseValue(decimal value)
    {
        Value += value;
    }

    public void DecreaseValue(decimal value)
    {
        Value -= value;
    }

    public void SetValue(decimal value)
    {
        Value = value;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
