/*
 * Immutable record of one variant of a purchase product's sub-product, carrying per-unit price and
 * material cost plus an override value for each.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductSubProductVariant(
	Guid Id,
	bool IsMainVariant,
	OrderedProduct Product,
	PricePerUnitMoney Price,
	PricePerUnitMoney MaterialCost,
	PricePerUnitMoney OverridePrice,
	PricePerUnitMoney OverrideMaterialCost);
