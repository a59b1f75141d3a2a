/*
 * Immutable per-outlet override of a sub-product's price and material cost;
 * PurchaseProductSubProduct holds a list of these as OutletOverrides.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductSubProductOverride(
    Guid OutletId,
    ValueObjects.PricePerUnitMoney Price,
    ValueObjects.PricePerUnitMoney MaterialCost,
    bool UseOverridePrice
);
