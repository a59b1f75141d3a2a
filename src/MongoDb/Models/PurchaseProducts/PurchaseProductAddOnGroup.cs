/*
 * Holds one add-on group of a purchase product as a positional record with selection limits,
 * pricing and nested ingredient and product options.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

using Weltetor.Wildcat.Shared.ValueObjects;

public record PurchaseProductAddOnGroup(
    Guid Id,
    string? Name,
    SortPosition? Position,
    decimal MinimumAmount,
    decimal MaximumAmount,
    bool AllowMultiple,
    decimal FreeAmount,
    Money AfterFreePrice,
    string? CustomerFacingName,
    Guid? OutletId,
    LocalizedString? LocalizedCustomerFacingNames,
    IReadOnlyList<PurchaseProductAddOnGroupIngredient>? Ingredients,
    IReadOnlyList<PurchaseProductAddOnGroupProduct>? Products)
{
    /// <summary>
    /// Reads the name stored under the language's Code; a null languageCode passes a null key
    /// instead of throwing here.
    /// </summary>
    public string? GetCustomerFacingName(LanguageCode languageCode) => LocalizedCustomerFacingNames.GetValueOrDefault(languageCode?.Code); 
};
