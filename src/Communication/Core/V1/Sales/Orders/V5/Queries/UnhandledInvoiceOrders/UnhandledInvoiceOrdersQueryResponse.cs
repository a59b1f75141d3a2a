/*
 * One page of unhandled-invoice orders with paging metadata, in the same shape as the detailed
 * list response. Both properties are null unless set or sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.UnhandledInvoiceOrders;

[ProtoContract]
public class UnhandledInvoiceOrdersQueryResponse
{
    public UnhandledInvoiceOrdersQueryResponse()
    {
        
    }
    
    [ProtoMember(1)]
    public List<OrderModel> Items { get; set; }
    
    [ProtoMember(2)]
    public PagedResponseMetadataModel Meta { get; set; }
}
