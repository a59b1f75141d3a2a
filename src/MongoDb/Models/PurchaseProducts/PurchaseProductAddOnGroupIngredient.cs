/*
 * Holds one ingredient option of an add-on group, with its prices, cost and per-language names.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

using Weltetor.Wildcat.Shared.ValueObjects;

public record PurchaseProductAddOnGroupIngredient(
    Guid Id,
    string? Name,
    SortPosition? Position,
    Money OwnPrice,
    Money IngredientPrice,
    Money MaterialCost,
    bool HasOwnPrice,
    LocalizedString? LocalizedNames)
{
    /// <summary>
    /// A null languageCode is passed on as a null key.
    /// </summary>
    public string? GetName(LanguageCode languageCode) => LocalizedNames.GetValueOrDefault(languageCode?.Code);
}
