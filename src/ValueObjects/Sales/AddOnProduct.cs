/*
 * Immutable record of an add-on attached to an ordered product: its quantities, unit, price,
 * group, free amount and sort position. It is built by the constructor, deep-copied by CopyOf and
 * compared by all nine values.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.ValueObjects.Sales
{
	[ProtoContract]
	public class AddOnProduct : ValueObject<AddOnProduct>
	{
		[ProtoMember(1)]
		public OrderedProduct Product { get; private set; }

		[ProtoMember(2)]
		public Quantity Quantity { get; private set; }

		[ProtoMember(3)]
		public Quantity UnitQuantity { get; private set; }

		[ProtoMember(4)]
		public Unit Unit { get; private set; }

		[ProtoMember(5)]
		public PricePerUnit Price { get; private set; }

		[ProtoMember(6)]
		public IdName AddOnGroup { get; private set; }

		[ProtoMember(7)]
		public Quantity FreeAmount { get; private set; }

		[ProtoMember(8)]
		public SortPosition Position { get; private set; }

		[ProtoMember(9)]
		public LocalizedString AddOnGroupLocalizedCustomerFacingNames { get; private set; }

		/// <summary>
		/// Newtonsoft binds these parameters to JSON properties by name, so the parameter order can
		/// differ from the ProtoMember numbers.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		public AddOnProduct(OrderedProduct product,
			Quantity quantity,
			Quantity unitQuantity,
			Unit unit,
			PricePerUnit price,
			IdName addOnGroup,
			LocalizedString addOnGroupLocalizedCustomerFacingNames,
			Quantity freeAmount,
			SortPosition position)
		{
			Product = product;
			Quantity = quantity;
			UnitQuantity = unitQuantity;
			Unit = unit;
			Price = price;
			AddOnGroup = addOnGroup;
			AddOnGroupLocalizedCustomerFacingNames = addOnGroupLocalizedCustomerFacingNames;
			FreeAmount = freeAmount;
			Position = position;
		}

		private AddOnProduct() { }

		/// <summary>
		/// Product, Quantity, Price, AddOnGroup and Position are dereferenced without a null check,
		/// so they must be set before copying. UnitQuantity, Unit, the localized names and
		/// FreeAmount may be null and stay null in the copy.
		/// </summary>
		public override AddOnProduct CopyOf()
		{
			return new AddOnProduct(
				Product.CopyOf(),
				Quantity.CopyOf(),
				UnitQuantity?.CopyOf(),
				Unit?.CopyOf(),
				Price.CopyOf(),
				AddOnGroup.CopyOf(),
				AddOnGroupLocalizedCustomerFacingNames?.CopyOf(),
				FreeAmount?.CopyOf(),
				Position.CopyOf());
		}

		/// <summary>
		/// Two add-ons are equal only when every component, including the localized group names,
		/// matches.
		/// </summary>
		protected override IEnumerable<object> GetEqualityComponents()
		{
			yield return Product;
			yield return Quantity;
			yield return UnitQuantity;
			yield return Unit;
			yield return Price;
			yield return AddOnGroup;
			yield return FreeAmount;
			yield return Position;
			yield return AddOnGroupLocalizedCustomerFacingNames;
		}
	}
}
