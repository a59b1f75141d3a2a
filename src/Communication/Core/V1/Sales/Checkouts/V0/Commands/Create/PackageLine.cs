using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;

[ProtoContract]
public class PackageLine
{
    /// <summary>
    /// UnitPrice is the price per unit, so a line is worth Quantity times UnitPrice: 2 times 15.50
    /// gives 31.00.
    /// </summary>
    public PackageLine(Guid productVariantId, decimal quantity, decimal unitPrice)
    {
        ProductVariantId = productVariantId;
        Quantity = quantity;
        UnitPrice = unitPrice;
    }

    // Parameterless constructor used by ProtoBuf deserialization
    private PackageLine() { }

    /// <summary>Gets the product variant identifier.</summary>
    [ProtoMember(1)]
    public Guid ProductVariantId { get; private set; }

    /// <summary>Gets the quantity.</summary>
    [ProtoMember(2)]
    public decimal Quantity { get; private set; }

    /// <summary>Gets the unit price.</summary>
    [ProtoMember(3)]
    public decimal UnitPrice { get; private set; }
}
