/*
 * Links a product group to an account for the order formats whose flags are set in OrderFormats.
 * ProductGroup tests those flags with HasFlag when choosing an account.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ProductGroups;

[method: JsonConstructor]
public class ProductGroupAccount(
	Guid id,
	Guid accountId,
	OrderFormats orderFormats) :
	IDto
{
	public Guid Id { get; } = id;
	public Guid AccountId { get; } = accountId;
	public OrderFormats OrderFormats { get; } = orderFormats;
}
