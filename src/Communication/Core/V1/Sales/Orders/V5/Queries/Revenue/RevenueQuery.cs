/*
 * Requests revenue figures for one outlet starting at a given date; both values are set only by
 * the constructor or the serializer.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Revenue;

[ProtoContract]
public class RevenueQuery
{
    public RevenueQuery(Guid outletId, DateTime fromDate)
    {
        OutletId = outletId;
        FromDate = fromDate;
    }
    
    private RevenueQuery() { }
    
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public DateTime FromDate { get; private set; }
}
