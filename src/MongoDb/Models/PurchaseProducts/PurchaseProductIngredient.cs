/*
 * Describes an ingredient stored with a purchase product: price, material cost, optional outlet,
 * sort position, mandatory flag, localized names and allowed replacements.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductIngredient(
	Guid Id,
	string Name,
	Money Price,
	Money MaterialCost,
	Guid? OutletId,
	SortPosition Position,
	bool IsMandatory,
	LocalizedString LocalizedNames,
	IReadOnlyList<PurchaseProductReplacementIngredient> Replacements)
{
	/// <summary>
	/// A null languageCode sends a null code to the lookup instead of throwing here.
	/// </summary>
	public string GetName(LanguageCode languageCode)
		=> LocalizedNames.GetValueOrDefault(languageCode?.Code);
}
