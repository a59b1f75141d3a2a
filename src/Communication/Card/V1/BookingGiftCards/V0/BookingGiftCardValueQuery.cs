/*
 * Names the gift card to read by tenant, outlet and card number and is the request of the value
 * read; the private constructor lets protobuf-net create it before filling the private setters.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class BookingGiftCardValueQuery
{
    // Constructor principal
    public BookingGiftCardValueQuery(
        Guid tenantId,
        Guid outletId,
        string giftCardNumber)
    {
        TenantId = tenantId;
        OutletId = outletId;
        GiftCardNumber = giftCardNumber;
    }

    // Constructor para Protobuf
    private BookingGiftCardValueQuery() { }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public string GiftCardNumber { get; private set; }
}
