/*
 * Protobuf contract for a fee charged on an order. It holds the fee's entry and definition ids,
 * its name, its amount with and without tax, and the taxes applied to it.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class FeeModel {
	public FeeModel( Guid id, Guid feeId, string feeName, Money amountInclTax, Money amountExclTax, List<TaxModel> taxes ) {
		Id = id;
		FeeId = feeId;
		FeeName = feeName;
		AmountInclTax = amountInclTax;
		AmountExclTax = amountExclTax;
		Taxes = taxes;
	}

	/// <summary>
	/// Serializer constructor, which makes Taxes an empty list rather than null when a message has
	/// no tax entries.
	/// </summary>
	private FeeModel() {
		Taxes = [ ];
	}

	[ProtoMember( 1 )]
	public Guid Id { get; private set; }

	[ProtoMember( 2 )]
	public Guid FeeId { get; private set; }

	[ProtoMember( 3 )]
	public string FeeName { get; private set; } = null!;

	[ProtoMember( 4 )]
	public Money AmountInclTax { get; private set; }

	[ProtoMember( 5 )]
	public Money AmountExclTax { get; private set; }

	/// <summary>
	/// A public constructor call stores the caller's list itself, not a copy.
	/// </summary>
	[ProtoMember( 6 )]
	public List<TaxModel> Taxes { get; private set; } = null!;
}
