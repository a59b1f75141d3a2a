/*
 * Attaches one tag, by TagId, to a product group under its own entry Id.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ProductGroups;

[method: JsonConstructor]
public class ProductGroupTag(
	Guid id,
	Guid tagId) :
	IDto
{
	public Guid Id { get; } = id;
	public Guid TagId { get; } = tagId;
}
