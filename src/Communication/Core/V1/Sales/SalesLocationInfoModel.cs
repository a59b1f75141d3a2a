/*
 * Protobuf contract naming where a sale took place: an optional sales-location id and the location
 * type.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class SalesLocationInfoModel {
	public SalesLocationInfoModel( Guid? salesLocationId, SalesLocationTypes type ) {
		SalesLocationId = salesLocationId;
		Type = type;
	}

	private SalesLocationInfoModel() {
	}

	/// <summary>
	/// Unlike most models here, both setters are public, so instances can be changed after
	/// construction or deserialization.
	/// </summary>
	[ProtoMember( 1 )]
	public Guid? SalesLocationId { get; set; }

	[ProtoMember( 2 )]
	public SalesLocationTypes Type { get; set; }
}
