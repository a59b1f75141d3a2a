/*
 * Keeps a Customer's running sale totals for one outlet of one tenant, as an entry of
 * Customer.SaleAllTime. The amount is a Money value and the order counts are two separate ints.
 * The Newtonsoft.Json constructor stores all of them without checks.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers;

public class CustomerSaleAllTime : IDto
{
    [JsonConstructor]
    public CustomerSaleAllTime(Guid id,
                               DateTime created,
                               DateTime modified,
                               Guid outletId,
                               Guid tenantId,
                               Money totalSpent,
                               int totalOnlineOrders,
                               int totalPosOrders,
                               DateTime? firstOrder,
                               DateTime? lastOrder)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        TenantId = tenantId;
        TotalSpent = totalSpent;
        TotalOnlineOrders = totalOnlineOrders;
        TotalPosOrders = totalPosOrders;
        FirstOrder = firstOrder;
        LastOrder = lastOrder;
    }

    public Guid Id { get; }
    
    public DateTime Created { get; }
    
    public DateTime Modified { get; }
    
    public Guid OutletId { get; }
    
    public Guid TenantId { get; }
    
    public Money TotalSpent { get; }
    
    /// <summary>
    /// The two counts are kept apart and no combined total is stored. A combined figure is their
    /// sum, for example 3 + 5 = 8 orders.
    /// </summary>
    public int TotalOnlineOrders { get; }
    
    public int TotalPosOrders { get; }
    
    /// <summary>
    /// Both dates are nullable and independent of the counts, so nothing ties a null FirstOrder to
    /// zero orders.
    /// </summary>
    public DateTime? FirstOrder { get; }

    public DateTime? LastOrder { get; }
}
