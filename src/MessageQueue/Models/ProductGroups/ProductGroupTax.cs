/*
 * Ties a product group to one tax by TaxId, paired with an OrderFormats value; instances live in
 * ProductGroup.Taxes.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.ProductGroups;

using System;
using Weltetor.Wildcat.Shared.Enums;

public class ProductGroupTax
{
    public ProductGroupTax(Guid id, Guid taxId, OrderFormats orderFormats)
    {
        Id = id;
        TaxId = taxId;
        OrderFormats = orderFormats;
    }
    
    public ProductGroupTax()
    {
    }

    public Guid Id { get; set; }
    public Guid TaxId { get; set; }
    public OrderFormats OrderFormats { get; set; }
}
