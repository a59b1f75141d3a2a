/*
 * Paged request for an outlet's unhandled-invoice orders, with an optional From time that defaults
 * to null. Limit and Offset page the results as in DetailedListOrderQuery; for example, Limit 20
 * with Offset 40 covers the third block of twenty.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;

[ProtoContract]
public class UnhandledInvoiceOrdersQuery
{
    public UnhandledInvoiceOrdersQuery(Guid outletId, int limit, int offset, DateTime? from = null)
    {
        OutletId = outletId;
        Limit = limit;
        Offset = offset;
        From = from;
    }

    private UnhandledInvoiceOrdersQuery() { }
    
    [ProtoMember(1)]
    public Guid OutletId { get; set; }

    [ProtoMember(2)]
    public DateTime? From { get; set; }
    
    [ProtoMember(3)]
    public int Limit { get; set; }
    
    [ProtoMember(4)]
    public int Offset { get; set; }
}
