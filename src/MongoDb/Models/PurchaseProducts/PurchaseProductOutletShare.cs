/*
 * Pairs an outlet id with how the product is shared there.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductOutletShare(
	Guid OutletId,
	ProductShareTypes ShareType);
