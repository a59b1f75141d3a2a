/*
 * Immutable records describe purchase product prices, outlet or price-group price overrides, and
 * replacement ingredients. A replacement ingredient resolves its price from an outlet-specific
 * override when one matches, else from its own base price.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductPrice(
    Guid Id,
    OrderFormats OrderFormat,
    ClientAppTypes ClientTypes,
    bool HasAvailabilityHours,
    DayOfWeekTypes? DayOfWeek,
    TTimePeriod TimePeriod,
    PricePerUnitMoney Price,
    SortPosition Position,
    Guid? OutletId,
    IReadOnlyList<Guid>? GuestGroupIds = null
)
{
    public bool IsGuestGroupSpecific => GuestGroupIds != null && GuestGroupIds.Count > 0;
    /// <summary>
    /// Returns false whenever GuestGroupIds is null, so a price with no group list never reports
    /// applying to a particular group.
    /// </summary>
    public bool AppliesToGuestGroup(Guid guestGroupId) => 
        GuestGroupIds != null && GuestGroupIds.Contains(guestGroupId);
}

public record PurchaseProductPriceOverride(
    Guid? OutletId,
    Guid? PriceGroupId,
    OrderFormats OrderFormat,
    PricePerUnitMoney Price,
    PricePerUnitMoney MaterialCost
);

public record PurchaseProductReplacementIngredient(
    Guid Id,
    string Name,
    Money Price,
    Money MaterialCost,
    SortPosition Position,
    LocalizedString LocalizedNames,
    IReadOnlyList<PurchaseProductReplacementIngredientPriceOverride>? PriceOverrides = null)
{
    public string GetName(LanguageCode languageCode) => LocalizedNames.GetValueOrDefault(languageCode?.Code);

    public Money GetPrice(Guid? outletId, OrderFormats orderFormat)
    {
        if (outletId.HasValue && PriceOverrides is { Count: > 0 })
        {
            // Masking both sides with OrderFormats.All makes flag bits outside All irrelevant to
            // the comparison.
            var searchFormat = orderFormat & OrderFormats.All;
            // Only overrides for this outlet with no price group qualify, and the first one in
            // list order wins.
            var match = PriceOverrides.FirstOrDefault(i =>
                i.OutletId == outletId.Value &&
                i.PriceGroupId == null &&
                (i.OrderFormat & OrderFormats.All) == searchFormat);
            
            if (match?.Price != null)
            {
                return match.Price;
            }
        }
        // Reached when outletId is null, no override matches, or the match has a null Price.
        return Price;
    }
}
