/*
 * Holds one product variant within an add-on group, with its default and localized names, sort
 * position, prices, a HasOwnPrice flag and discounts.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductAddOnGroupProduct(
    Guid ProductId,
    string ProductDefaultName,
    Guid ProductVariantId,
    string ProductVariantDefaultName,
    SortPosition ProductPosition,
    Money OwnPrice,
    PricePerUnitMoney ProductVariantPrice,
    PricePerUnitMoney ProductVariantMaterialCost,
    bool HasOwnPrice,
    LocalizedString LocalizedProductNames,
    LocalizedString LocalizedVariantNames,
    IReadOnlyList<PurchaseProductDiscount> Discounts)
{
    /// <summary>
    /// Looks names up by the language's code; a null languageCode passes null as the key.
    /// </summary>
    public string GetProductName(LanguageCode languageCode) => LocalizedProductNames.GetValueOrDefault(languageCode?.Code);
    public string GetProductVariantName(LanguageCode languageCode) => LocalizedVariantNames.GetValueOrDefault(languageCode?.Code);
}
