/*
 * Defines the reply to protecting reservation gift products, together with the selection types
 * used by the command. ReservationGiftProductSelection names a gift card product, a variant, a
 * quantity and a list of ReservationGiftSubProductSelection pairs of sub-product and sub-product
 * variant ids. The response returns an operation id, the card id, a tick count for when protection
 * was applied, and ReservationProtectedGiftProductLine entries, each linking a check item id to a
 * gift card product id and quantity.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ProtectReservationGiftProducts;

[ProtoContract]
public class ProtectReservationGiftProductsCommandResponse
{
    public ProtectReservationGiftProductsCommandResponse(
        Guid operationId,
        Guid giftCardId,
        long protectedAtTicks,
        List<ReservationProtectedGiftProductLine> lines)
    {
        OperationId = operationId;
        GiftCardId = giftCardId;
        ProtectedAtTicks = protectedAtTicks;
        // The public constructor keeps whatever list it is given, null included. The private one
        // used by protobuf-net creates Lines, so an empty list on the wire reads back as empty.
        Lines = lines;
    }

    private ProtectReservationGiftProductsCommandResponse()
    {
        Lines = new List<ReservationProtectedGiftProductLine>();
    }

    [ProtoMember(1)] public Guid OperationId { get; private set; }
    [ProtoMember(2)] public Guid GiftCardId { get; private set; }
    [ProtoMember(3)] public long ProtectedAtTicks { get; private set; }
    [ProtoMember(4)] public List<ReservationProtectedGiftProductLine> Lines { get; private set; }
}

[ProtoContract]
public class ReservationGiftProductSelection
{
    public ReservationGiftProductSelection(Guid giftCardProductId, Guid variantId, decimal quantity, List<ReservationGiftSubProductSelection> subProducts)
    {
        GiftCardProductId = giftCardProductId;
        VariantId = variantId;
        Quantity = quantity;
        SubProducts = subProducts;
    }

    private ReservationGiftProductSelection()
    {
        // As with Lines, only the deserialization path guarantees a non-null SubProducts.
        SubProducts = new List<ReservationGiftSubProductSelection>();
    }

    [ProtoMember(1)] public Guid GiftCardProductId { get; private set; }
    [ProtoMember(2)] public Guid VariantId { get; private set; }
    /// <summary>
    /// Quantity is a decimal, so fractional amounts can be carried.
    /// </summary>
    [ProtoMember(3)] public decimal Quantity { get; private set; }
    [ProtoMember(4)] public List<ReservationGiftSubProductSelection> SubProducts { get; private set; }
}

[ProtoContract]
public class ReservationGiftSubProductSelection
{
    public ReservationGiftSubProductSelection(Guid subProductId, Guid subProductVariantId)
    {
        SubProductId = subProductId;
        SubProductVariantId = subProductVariantId;
    }

    private ReservationGiftSubProductSelection()
    {
    }

    [ProtoMember(1)] public Guid SubProductId { get; private set; }
    [ProtoMember(2)] public Guid SubProductVariantId { get; private set; }
}

[ProtoContract]
public class ReservationProtectedGiftProductLine
{
    public ReservationProtectedGiftProductLine(Guid checkItemId, Guid giftCardProductId, decimal quantity)
    {
        CheckItemId = checkItemId;
        GiftCardProductId = giftCardProductId;
        Quantity = quantity;
    }

    private ReservationProtectedGiftProductLine()
    {
    }

    [ProtoMember(1)] public Guid CheckItemId { get; private set; }
    [ProtoMember(2)] public Guid GiftCardProductId { get; private set; }
    [ProtoMember(3)] public decimal Quantity { get; private set; }
}
