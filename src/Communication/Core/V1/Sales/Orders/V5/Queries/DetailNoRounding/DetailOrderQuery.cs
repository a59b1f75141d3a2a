/*
 * Request message carrying an outlet identifier and an order identifier, serialized with
 * protobuf-net as fields 1 and 2.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailNoRounding;

[ProtoContract]
public class DetailOrderQuery
{
    public DetailOrderQuery
    (
        Guid outletId,
        Guid orderId
    )
	{
		OutletId = outletId;
		OrderId = orderId;
	}

	/// <summary>
	/// Parameterless constructor that protobuf-net can use when deserializing.
	/// </summary>
	private DetailOrderQuery() { }

	[ProtoMember(1)]
	public Guid OutletId { get; private set; }

	[ProtoMember(2)]
	public Guid OrderId { get; private set; }
}
