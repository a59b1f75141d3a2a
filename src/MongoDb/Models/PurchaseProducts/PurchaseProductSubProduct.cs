/*
 * Immutable record for one sub-product of a purchase product: the product and optional variant,
 * sort position, quantity, taxes, sub-product variants, per-outlet overrides and course, compared
 * by value as records are.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductSubProduct(
    Guid Id,
    Guid ProductId,
    Guid? ProductVariantId,
    bool UseOverridePrice,
    bool HasMandatoryAddonGroups,
    ValueObjects.SortPosition Position,
    ValueObjects.Quantity Quantity,
    IReadOnlyList<PurchaseProductTax> Taxes,
    IReadOnlyList<PurchaseProductSubProductVariant> SubProductVariants,
    IReadOnlyList<PurchaseProductSubProductOverride> OutletOverrides,
    PurchaseProductCourse Course
);
