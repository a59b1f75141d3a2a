/*
 * Assigns a tax to a product group for the order formats set in OrderFormats, the same way
 * ProductGroupAccount assigns accounts.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ProductGroups;

[method: JsonConstructor]
public class ProductGroupTax(
	Guid id,
	Guid taxId,
	OrderFormats orderFormats) :
	IDto
{
	public Guid Id { get; } = id;
	public Guid TaxId { get; } = taxId;
	public OrderFormats OrderFormats { get; } = orderFormats;
}
