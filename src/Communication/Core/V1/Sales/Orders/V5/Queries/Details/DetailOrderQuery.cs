/*
 * Asks for one order by id within an outlet. The setters are private, yet protobuf-net still fills
 * them after creating the object through the private constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;

[ProtoContract]
public class DetailOrderQuery
{
    public DetailOrderQuery(Guid outletId, Guid orderId)
    {
        OutletId = outletId;
        OrderId = orderId;
    }
    
    private DetailOrderQuery() { }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid OrderId { get; private set; }
}
