/*
 * Holds the requested order, or null when the response carries none.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.Details;

[ProtoContract]
public class DetailOrderQueryResponse
{
    [ProtoMember(1)]
    public OrderModel? Order { get; set; }
}
