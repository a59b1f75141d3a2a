/*
 * One prepaid product line for the check command, giving the product variant, a decimal quantity
 * that can hold fractions such as 1.5, and the unit price paid. Nothing here multiplies these
 * values or checks their sign.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V0.Commands.CreateFromReservation;

[ProtoContract]
public class PrepaidItem
{
    public PrepaidItem(Guid productVariantId, decimal quantity, decimal unitPricePaid)
    {
        ProductVariantId = productVariantId;
        Quantity = quantity;
        UnitPricePaid = unitPricePaid;
    }

    // Parameterless constructor used by ProtoBuf deserialisation
    private PrepaidItem() { }

    [ProtoMember(1)] public Guid ProductVariantId { get; private set; }
    [ProtoMember(2)] public decimal Quantity { get; private set; }
    [ProtoMember(3)] public decimal UnitPricePaid { get; private set; }
}
