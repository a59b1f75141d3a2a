/*
 * Revenue for one outlet on one date: order count and totals with and without tax. Date is carried
 * as a string, so its format is whatever the sender used. Tags run 1, 3, 4, 5 and 6, and number 2
 * is not assigned in this contract.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;

[ProtoContract]
public class RevenueModel
{
    public RevenueModel(Guid outletId, string date, int numberOfOrders, decimal revenueInclTax, decimal revenueExclTax)
    {
        OutletId = outletId;
        Date = date;
        NumberOfOrders = numberOfOrders;
        RevenueInclTax = revenueInclTax;
        RevenueExclTax = revenueExclTax;
    }

    private RevenueModel() { }
    
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public string Date { get; private set; }
    
    [ProtoMember(4)]
    public int NumberOfOrders { get; private set; }

    [ProtoMember(5)]
    public decimal RevenueInclTax { get; private set; }
    
    [ProtoMember(6)]
    public decimal RevenueExclTax { get; private set; }
}
