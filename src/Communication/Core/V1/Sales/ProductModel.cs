/*
 * Protobuf contract describing a sold product and the variant chosen. It carries the product's
 * identity, name and type, the variant's identity, name and type, and the product group. It also
 * holds flags for variants, base-price use and system products, and an optional glasses-per-bottle
 * count. Properties have private setters, so values come only from the full constructor or from
 * deserialization.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class ProductModel {
	/// <summary>
	/// Assigns every argument unchanged; no field is validated.
	/// </summary>
	public ProductModel( Guid productId, string productName, ProductTypes productType, Guid variantId, string variantName, VariantTypes variantType,
		Guid productGroupId, string productGroupName, bool hasVariants, bool useBasePrice, decimal? glassesPerBottle, bool isSystemProduct ) {
		ProductId = productId;
		ProductName = productName;
		ProductType = productType;
		VariantId = variantId;
		VariantName = variantName;
		VariantType = variantType;
		ProductGroupId = productGroupId;
		ProductGroupName = productGroupName;
		HasVariants = hasVariants;
		UseBasePrice = useBasePrice;
		GlassesPerBottle = glassesPerBottle;
		IsSystemProduct = isSystemProduct;
	}
	/// <summary>
	/// Public, unlike the parameterless constructors of the other models, so any caller can create
	/// an instance. Its values then stay at their defaults, because the setters are private.
	/// </summary>
	public ProductModel() {
	}

	[ProtoMember( 1 )]
	public Guid ProductId { get; private set; }

	[ProtoMember( 2 )]
	public string ProductName { get; private set; } = null!;

	[ProtoMember( 3 )]
	public ProductTypes ProductType { get; private set; }

	[ProtoMember( 4 )]
	public Guid VariantId { get; private set; }

	[ProtoMember( 5 )]
	public string VariantName { get; private set; } = null!;

	[ProtoMember( 6 )]
	public VariantTypes VariantType { get; private set; }

	[ProtoMember( 7 )]
	public Guid ProductGroupId { get; private set; }

	[ProtoMember( 8 )]
	public string ProductGroupName { get; private set; } = null!;

	[ProtoMember( 9 )]
	public bool HasVariants { get; private set; }

	[ProtoMember( 10 )]
	public bool UseBasePrice { get; private set; }

	/// <summary>
	/// Nullable, so a message without field 11 yields null rather than zero.
	/// </summary>
	[ProtoMember( 11 )]
	public decimal? GlassesPerBottle { get; private set; }

	[ProtoMember( 12 )]
	public bool IsSystemProduct { get; private set; }
}
