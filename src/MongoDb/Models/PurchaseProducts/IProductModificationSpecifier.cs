/*
 * One product modification: text, optional ingredient, add-on group and replacement ingredient
 * ids, description, quantities and an optional price override, all read-only.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public interface IProductModificationSpecifier
{
    public string Modification { get; }

    public Guid? IngredientId { get; }

    public Guid? AddAddOnGroupId { get; }

    public Guid? ReplaceIngredientId { get; }

    public string Description { get; }

    public Quantity Quantity { get; }

    public Quantity FreeAmount { get; }

    public decimal? OverridePrice { get; }
}
