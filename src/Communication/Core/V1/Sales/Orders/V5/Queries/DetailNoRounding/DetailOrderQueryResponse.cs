/*
 * Reply message wrapping one OrderModel, serialized as protobuf field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailNoRounding;

[ProtoContract]
public class DetailOrderQueryResponse
{
	[ProtoMember(1)]
	public OrderModel Order { get; set; }
}
