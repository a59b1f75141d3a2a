/*
 * Immutable record of an upsell group's per-unit price and sort position, with a HasOwnPrice flag
 * beside Price.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductUpsellGroup(
	Guid Id,
	PricePerUnitMoney Price,
	SortPosition Position,
	bool HasOwnPrice);
