/*
 * Holds one coupon: its reference, type, value, currency, amount, redeemed amount, position and
 * benefit type. It also keeps four lists of amounts redeemed against check items, check payments,
 * order items and order payments. RedeemedAmount and Position change only through their setters,
 * and the lists change only through the Add, Remove and Clear methods. After
 * NullEmptyItemAndPaymentLists turns empty lists into null, the Add methods recreate a list on
 * demand and the others skip a null list.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.ICoupon;

public class Coupon
{
    /// <summary>
    /// Each list is null only after NullEmptyItemAndPaymentLists has run.
    /// </summary>
    private List<CouponRedeemedValue>? _checkItems;
    private List<CouponRedeemedValue>? _checkPayments;
    private List<CouponRedeemedValue>? _orderItems;
    private List<CouponRedeemedValue>? _orderPayments;
    
    [JsonConstructor]
    public Coupon(string couponRef, 
        string couponTypeName, 
        decimal value, 
        string currencyCode,
        string currencySymbol, 
        Money amountValue,
        Money redeemedAmount,
        string? objectRef,
        CouponTypes couponType,
        int position,
        string paymentMethodCode,
        CouponBenefitTypes benefitType,
        List<CouponRedeemedValue>? checkItems,
        List<CouponRedeemedValue>? checkPayments,
        List<CouponRedeemedValue>? orderItems,
        List<CouponRedeemedValue>? orderPayments)
    {
        CouponRef = couponRef;
        CouponTypeName = couponTypeName;
        Value = value;
        CurrencyCode = currencyCode;
        CurrencySymbol = currencySymbol;
        AmountValue = amountValue;
        RedeemedAmount = redeemedAmount;
        ObjectRef = objectRef;
        CouponType = couponType;
        Position = position;
        PaymentMethodCode = paymentMethodCode;
        BenefitType = benefitType;
        // A missing list in stored JSON becomes an empty list.
        _checkItems = checkItems ?? new List<CouponRedeemedValue>();
        _checkPayments = checkPayments ?? new List<CouponRedeemedValue>();
        _orderItems = orderItems ?? new List<CouponRedeemedValue>();
        _orderPayments = orderPayments ?? new List<CouponRedeemedValue>();
    }

    /// <summary>
    /// Builds a coupon with no redemptions recorded yet.
    /// </summary>
    public Coupon(string couponRef, 
        string couponTypeName, 
        decimal value, 
        string currencyCode,
        string currencySymbol, 
        Money amountValue,
        Money redeemedAmount,
        string? objectRef,
        CouponTypes couponType,
        int position,
        string paymentMethodCode,
        CouponBenefitTypes benefitType)
    {
        CouponRef = couponRef;
        CouponTypeName = couponTypeName;
        Value = value;
        CurrencyCode = currencyCode;
        CurrencySymbol = currencySymbol;
        AmountValue = amountValue;
        RedeemedAmount = redeemedAmount;
        ObjectRef = objectRef;
        CouponType = couponType;
        Position = position;
        PaymentMethodCode = paymentMethodCode;
        BenefitType = benefitType;
        // Every list starts empty; after NullEmptyItemAndPaymentLists the mutators recreate or
        // skip a null list.
        _checkItems = new List<CouponRedeemedValue>();
        _checkPayments = new List<CouponRedeemedValue>();
        _orderItems = new List<CouponRedeemedValue>();
        _orderPayments = new List<CouponRedeemedValue>();
    }

    public string CouponRef { get; }
    public string CouponTypeName { get; }
    public decimal Value { get; }
    public string CurrencyCode { get; }
    public string CurrencySymbol { get; }
    public Money AmountValue { get; }
    public Money RedeemedAmount { get; private set; }
    public string? ObjectRef { get; }
    public CouponTypes CouponType { get; }
    public int Position { get; private set; }
    public string PaymentMethodCode { get; }
    public CouponBenefitTypes BenefitType { get; }
    /// <summary>
    /// Each accessor exposes the backing list itself as a read-only view, so it reflects later
    /// changes and is null whenever the backing list is null.
    /// </summary>
    public IReadOnlyList<CouponRedeemedValue>? CheckItems => _checkItems;
    public IReadOnlyList<CouponRedeemedValue>? CheckPayments => _checkPayments;
    public IReadOnlyList<CouponRedeemedValue>? OrderItems => _orderItems;
    public IReadOnlyList<CouponRedeemedValue>? OrderPayments => _orderPayments;

    public void SetRedeemedAmount(Money redeemedAmount)
    {
        RedeemedAmount = redeemedAmount;
    }

    public void SetPosition(int position)
    {
        Position = position;
    }

    /// <summary>
    /// Recreates the list if it was nulled, then appends; an existing entry with the same id is not
    /// checked for, so one id can appear twice.
    /// </summary>
    public void AddCheckItem(Guid id, Money redeemedValue)
    {
        (_checkItems ??= new List<CouponRedeemedValue>()).Add(new CouponRedeemedValue(id, redeemedValue));
    }

    /// <summary>
    /// Removes only the first entry whose Id matches, so with two entries for one id, one remains.
    /// A missing id or a null list changes nothing, and removing the last entry leaves an empty
    /// list, not null.
    /// </summary>
    public void RemovedCheckItem(Guid id)
    {
        var item = _checkItems?.FirstOrDefault(i => i.Id == id);
        if (item != null) _checkItems!.Remove(item);
    }

    /// <summary>
    /// A null list stays null; otherwise the list is emptied but kept.
    /// </summary>
    public void ClearCheckItems()
    {
        _checkItems?.Clear();
    }

    public void AddCheckPayment(Guid id, Money redeemedValue)
    {
        (_checkPayments ??= new List<CouponRedeemedValue>()).Add(new CouponRedeemedValue(id, redeemedValue));
    }

    public void RemoveCheckPayment(Guid id)
    {
        var item = _checkPayments?.FirstOrDefault(i => i.Id == id);
        if (item != null) _checkPayments!.Remove(item);
    }

    /// <summary>
    /// Order items and order payments follow the same add and remove rules as check items.
    /// </summary>
    public void AddOrderItem(Guid id, Money redeemedValue)
    {
        (_orderItems ??= new List<CouponRedeemedValue>()).Add(new CouponRedeemedValue(id, redeemedValue));
    }

    public void RemoveOrderItem(Guid id)
    {
        var item = _orderItems?.FirstOrDefault(i => i.Id == id);
        if (item != null) _orderItems!.Remove(item);
    }

    public void AddOrderPayment(Guid id, Money redeemedValue)
    {
        (_orderPayments ??= new List<CouponRedeemedValue>()).Add(new CouponRedeemedValue(id, redeemedValue));
    }

    public void RemoveOrderPayment(Guid id)
    {
        var item = _orderPayments?.FirstOrDefault(i => i.Id == id);
        if (item != null) _orderPayments!.Remove(item);
    }

    /// <summary>
    /// After deserializing the Coupon, our lists will get assigned [] instead of null
    /// </summary>
    [Obsolete]
    public void NullEmptyItemAndPaymentLists()
    {
        // Only lists that exist and are empty become null. For example, two check items and no
        // order items leave CheckItems filled and OrderItems null.
        if (_checkItems is { Count: 0 })
        {
            _checkItems = null;
        }

        if (_checkPayments is { Count: 0 })
        {
            _checkPayments = null;
        }

        if (_orderItems is { Count: 0 })
        {
            _orderItems = null;
        }

        if (_orderPayments is { Count: 0 })
        {
            _orderPayments = null;
        }
    }
}

/// <summary>
/// One immutable redemption entry: the Guid of the item or payment, and the amount redeemed against
/// it.
/// </summary>
public class CouponRedeemedValue
{
    [JsonConstructor]
    public CouponRedeemedValue(Guid id, Money redeemedValue)
    {
        Id = id;
        RedeemedValue = redeemedValue;
    }

    public Guid Id { get; }
    public Money RedeemedValue { get; }
}
