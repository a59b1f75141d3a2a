/*
 * Immutable purchase-product settings; OutletId is nullable, so a settings entry need not name an
 * outlet.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductSettings(
    Guid? OutletId,
    bool AutoAccept,
    bool FlowViewEnabled,
    bool AllowDynamicPricing,
    int? MaximumIngredientsForDynamicAddons
);
