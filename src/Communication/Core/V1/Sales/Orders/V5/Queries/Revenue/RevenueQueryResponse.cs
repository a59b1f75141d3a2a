/*
 * Wraps the list of revenue rows. The list has no default, so it is null after deserialization
 * when no rows were sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;

[ProtoContract]
public class RevenueQueryResponse
{
    public RevenueQueryResponse(List<RevenueModel> revenue)
    {
        Revenue = revenue;
    }

    private RevenueQueryResponse() { }
    
    [ProtoMember(1)]
    public List<RevenueModel> Revenue { get; private set; }
}
