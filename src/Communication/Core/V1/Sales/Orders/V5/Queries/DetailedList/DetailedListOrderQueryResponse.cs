/*
 * One page of detailed orders with paging metadata. Neither property is given an initial value, so
 * each is null when the message carries nothing for it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;

[ProtoContract]
public class DetailedListOrderQueryResponse
{
    public DetailedListOrderQueryResponse()
    {
        
    }
    
    [ProtoMember(1)]
    public List<OrderModel> Items { get; set; }
    
    [ProtoMember(2)]
    public PagedResponseMetadataModel Meta { get; set; }
}
