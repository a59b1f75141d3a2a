/*
 * Immutable record that pairs a tax id and its value with an order format.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public record PurchaseProductTax(
	Guid TaxId,
	TaxValue TaxValue,
	OrderFormats OrderFormat);
