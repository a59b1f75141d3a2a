/*
 * Records one tax applied to a check item: the tax used and its value, with an id and timestamps;
 * CheckItemBase.Taxes holds a list of these.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

public class CheckTax
{
    public CheckTax(Guid id, DateTime created, DateTime modified, UsedTax tax, TaxValue taxValue)
    {
        Id = id;
        Created = created;
        Modified = modified;
        Tax = tax;
        TaxValue = taxValue;
    }

    public CheckTax() { }

    public Guid Id { get; set; }

    public DateTime Created { get; set; }

    public DateTime Modified { get; set; }

    public UsedTax Tax { get; set; }

    public TaxValue TaxValue { get; set; }
}
