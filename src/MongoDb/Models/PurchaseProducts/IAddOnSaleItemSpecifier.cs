/*
 * Add-on sale item described by variant, quantities, unit and add-on group; FreeAmount is its only
 * settable member.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

public interface IAddOnSaleItemSpecifier
{
    public Guid VariantId { get; }

    public Quantity Quantity { get; }

    public Quantity UnitQuantity { get; }

    public Unit Unit { get; }

    public Guid AddOnGroupId { get; }

    public Quantity FreeAmount { get; set; }
}
