/*
 * Protobuf contract for one add-on product entry in an order query result. It carries the product,
 * quantities and unit, the add-on group, prices, totals, discounts and material cost both with and
 * without tax, plus the applied taxes and the discount details. The public constructor sets every
 * property. protobuf-net uses the private parameterless one, then fills the properties through
 * their private setters. The ProtoMember numbers are the wire tags, so renumbering or reusing one
 * breaks messages exchanged with peers built against the current numbering.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class AddOnProductModel {
	/// <summary>
	/// Assigns each argument as given, with no checks; Taxes keeps a reference to the caller's list
	/// rather than a copy.
	/// </summary>
	public AddOnProductModel( Guid id, ProductModel product, decimal quantity, decimal unitQuantity, string unit, UnitTypes unitType,
		Guid addOnGroupId, string addOnGroupName, decimal freeAmount, int position,
		PricePerUnitMoney unitPriceInclTax, PricePerUnitMoney unitPriceExclTax, Money priceInclTax, Money priceExclTax,
		Money totalPriceInclTax, Money totalPriceExclTax, Money totalMaterialCostExclTax,
		Money discountAmountInclTax, Money discountAmountExclTax, Money totalDiscountAmountInclTax,
		Money totalDiscountAmountExclTax, Money productPricePerQuantityInclTax,
		PricePerUnitMoney productMaterialCostExclTax, List<TaxModel> taxes, DiscountInfo discountInfo, DiscountValue discount ) {
		Id = id;
		Product = product;
		Quantity = quantity;
		UnitQuantity = unitQuantity;
		Unit = unit;
		UnitType = unitType;
		AddOnGroupId = addOnGroupId;
		AddOnGroupName = addOnGroupName;
		FreeAmount = freeAmount;
		Position = position;
		UnitPriceInclTax = unitPriceInclTax;
		UnitPriceExclTax = unitPriceExclTax;
		PriceInclTax = priceInclTax;
		PriceExclTax = priceExclTax;
		TotalPriceInclTax = totalPriceInclTax;
		TotalPriceExclTax = totalPriceExclTax;
		TotalMaterialCostExclTax = totalMaterialCostExclTax;
		DiscountAmountInclTax = discountAmountInclTax;
		DiscountAmountExclTax = discountAmountExclTax;
		TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
		TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
		ProductPricePerQuantityInclTax = productPricePerQuantityInclTax;
		ProductMaterialCostExclTax = productMaterialCostExclTax;
		Taxes = taxes;
		DiscountInfo = discountInfo;
		Discount = discount;
	}

	/// <summary>
	/// Used by the serializer; properties not present in the incoming message keep their defaults.
	/// </summary>
	private AddOnProductModel() {
		// Runs after the property initializers, so it replaces the null! on Taxes and gives an
		// empty list when the message has no tax entries.
		Taxes = [ ];
	}

	[ProtoMember( 1 )]
	public Guid Id { get; private set; }

	/// <summary>
	/// null! only quiets nullable warnings; if field 2 is missing from the message, Product stays
	/// null after deserialization.
	/// </summary>
	[ProtoMember( 2 )]
	public ProductModel Product { get; private set; } = null!;

	[ProtoMember( 3 )]
	public decimal Quantity { get; private set; }

	[ProtoMember( 4 )]
	public decimal UnitQuantity { get; private set; }

	[ProtoMember( 5 )]
	public string Unit { get; private set; } = null!;

	[ProtoMember( 6 )]
	public UnitTypes UnitType { get; private set; }

	[ProtoMember( 7 )]
	public Guid AddOnGroupId { get; private set; }

	[ProtoMember( 8 )]
	public string AddOnGroupName { get; private set; } = null!;

	[ProtoMember( 9 )]
	public decimal FreeAmount { get; private set; }

	[ProtoMember( 10 )]
	public int Position { get; private set; }

	[ProtoMember( 11 )]
	public PricePerUnitMoney UnitPriceInclTax { get; private set; } = null!;

	[ProtoMember( 12 )]
	public PricePerUnitMoney UnitPriceExclTax { get; private set; } = null!;

	[ProtoMember( 13 )]
	public Money PriceInclTax { get; private set; } = null!;

	[ProtoMember( 14 )]
	public Money PriceExclTax { get; private set; } = null!;

	[ProtoMember( 15 )]
	public Money TotalPriceInclTax { get; private set; } = null!;

	[ProtoMember( 16 )]
	public Money TotalPriceExclTax { get; private set; } = null!;

	[ProtoMember( 17 )]
	public Money TotalMaterialCostExclTax { get; private set; } = null!;

	[ProtoMember( 18 )]
	public Money DiscountAmountInclTax { get; private set; } = null!;

	[ProtoMember( 19 )]
	public Money DiscountAmountExclTax { get; private set; } = null!;

	[ProtoMember( 20 )]
	public Money TotalDiscountAmountInclTax { get; private set; } = null!;

	[ProtoMember( 21 )]
	public Money TotalDiscountAmountExclTax { get; private set; } = null!;

	[ProtoMember( 22 )]
	public Money ProductPricePerQuantityInclTax { get; private set; } = null!;

	[ProtoMember( 23 )]
	public PricePerUnitMoney ProductMaterialCostExclTax { get; private set; } = null!;

	/// <summary>
	/// For instances built by the serializer, this initializer is overwritten by the empty list set
	/// in the private constructor.
	/// </summary>
	[ProtoMember( 24 )]
	public List<TaxModel> Taxes { get; private set; } = null!;

	[ProtoMember( 25 )]
	public DiscountInfo DiscountInfo { get; private set; } = null!;

	[ProtoMember( 26 )]
	public DiscountValue Discount { get; private set; } = null!;
}
