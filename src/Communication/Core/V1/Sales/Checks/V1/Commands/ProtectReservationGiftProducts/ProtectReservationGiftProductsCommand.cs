/*
 * Requests protection of gift card products on a reservation check. Through
 * ReservationGiftProductSelection it lists, for each selected product, its variant, quantity and
 * sub-product choices. It also carries the card id, an idempotency key and a protection deadline
 * as a raw long tick count.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ProtectReservationGiftProducts;

[ProtoContract]
public class ProtectReservationGiftProductsCommand
{
    public ProtectReservationGiftProductsCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid giftCardId,
        string idempotencyKey,
        long protectionDeadlineTicks,
        List<ReservationGiftProductSelection> products)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        GiftCardId = giftCardId;
        IdempotencyKey = idempotencyKey;
        ProtectionDeadlineTicks = protectionDeadlineTicks;
        // The given list is stored as is, so passing null leaves Products null; only the private
        // constructor used by protobuf-net guarantees an empty list.
        Products = products;
    }

    private ProtectReservationGiftProductsCommand()
    {
        Products = new List<ReservationGiftProductSelection>();
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public Guid GiftCardId { get; private set; }
    [ProtoMember(6)] public string IdempotencyKey { get; private set; }
    [ProtoMember(7)] public long ProtectionDeadlineTicks { get; private set; }
    [ProtoMember(8)] public List<ReservationGiftProductSelection> Products { get; private set; }
}
