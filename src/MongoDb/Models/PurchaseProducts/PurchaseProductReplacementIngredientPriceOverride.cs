/*
 * Immutable price for a replacement ingredient, optionally tied to an outlet and a price group,
 * per order format.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductReplacementIngredientPriceOverride(
    Guid? OutletId,
    Guid? PriceGroupId,
    Enums.OrderFormats OrderFormat,
    ValueObjects.Money Price
);
