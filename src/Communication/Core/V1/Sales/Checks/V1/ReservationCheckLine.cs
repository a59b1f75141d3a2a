/*
 * Describes one priced line on a reservation check: a product variant, a decimal quantity and unit
 * price, a line kind, and whether the line is paid at arrival.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckLine
{
    /// <summary>
    /// Shorthand for the five-argument constructor, with payAtArrival set to false.
    /// </summary>
    public ReservationCheckLine(Guid productVariantId, decimal quantity, decimal unitPrice, Enums.ReservationCheckLineKinds kind)
        : this(productVariantId, quantity, unitPrice, kind, false)
    {
    }

    /// <summary>
    /// Marked for both System.Text.Json and Newtonsoft.Json, so either library binds JSON through
    /// this constructor rather than the shorter one.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public ReservationCheckLine(Guid productVariantId, decimal quantity, decimal unitPrice, Enums.ReservationCheckLineKinds kind, bool payAtArrival)
    {
        ProductVariantId = productVariantId;
        Quantity = quantity;
        UnitPrice = unitPrice;
        Kind = kind;
        PayAtArrival = payAtArrival;
    }

    private ReservationCheckLine()
    {
    }

    [ProtoMember(1)]
    public Guid ProductVariantId { get; private set; }

    [ProtoMember(2)]
    public decimal Quantity { get; private set; }

    [ProtoMember(3)]
    public decimal UnitPrice { get; private set; }

    [ProtoMember(4)]
    public Enums.ReservationCheckLineKinds Kind { get; private set; }

    [ProtoMember(5)]
    public bool PayAtArrival { get; private set; }
}
