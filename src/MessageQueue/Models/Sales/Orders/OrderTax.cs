/*
 * Pairs an id with a UsedTax value. Unlike the neighbouring types, it has no protobuf contract and
 * no DTO version.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using Weltetor.Wildcat.Shared.ValueObjects;

#endregion

public class OrderTax
{
    // ReSharper disable once UnusedType.Global
    public OrderTax(Guid id, UsedTax tax)
    {
        Id = id;
        Tax = tax;
    }

    public OrderTax()
    { }

    public Guid Id { get; set; }

    public UsedTax Tax { get; set; }
}
