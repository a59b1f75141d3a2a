/*
 * Protobuf contract for one tax applied to an order line or fee: two ids, the tax type and its
 * rate as a decimal.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class TaxModel {
	public TaxModel( Guid id, Guid taxId, TaxTypes type, decimal rate ) {
		Id = id;
		TaxId = taxId;
		Type = type;
		Rate = rate;
	}

	/// <summary>
	/// Used by the serializer only; the fields keep their defaults until read from the message.
	/// </summary>
	private TaxModel() {
	}

	[ProtoMember( 1 )]
	public Guid Id { get; private set; }

	[ProtoMember( 2 )]
	public Guid TaxId { get; private set; }

	[ProtoMember( 3 )]
	public TaxTypes Type { get; private set; }

	[ProtoMember( 4 )]
	public decimal Rate { get; private set; }
}
