/*
 * Event describing a gift card refund: the card, the optional order, payment and refund
 * references, and the client, as protobuf fields 1 to 6. Success is derived from the refund
 * transaction id rather than stored, and the event reports DTO version 1.2 plus the gift card
 * model's version.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Models.GiftCards;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.GiftCards;

[ProtoContract]
public class GiftCardRefundedEvent : BaseEvent
{
    public GiftCardRefundedEvent(
        GiftCard giftCard,
        Guid? orderId,
        string? paymentTransactionId,
        string? refundTransactionId,
        Guid? externalRefundReference,
        Guid? clientId)
    {
        GiftCard = giftCard;
        OrderId = orderId;
        PaymentTransactionId = paymentTransactionId;
        RefundTransactionId = refundTransactionId;
        ExternalRefundReference = externalRefundReference;
        ClientId = clientId;
    }

    public GiftCardRefundedEvent() { }

    [ProtoMember(1)]
    public GiftCard? GiftCard { get; set; }

    [ProtoMember(2)]
    public Guid? OrderId { get; set; }

    [ProtoMember(3)]
    public string? PaymentTransactionId { get; set; }

    [ProtoMember(4)]
    public string? RefundTransactionId { get; set; }

    [ProtoMember(5)]
    public Guid? ExternalRefundReference { get; set; }

    [ProtoMember(6)]
    public Guid? ClientId { get; set; }

    /// <summary>
    /// True only when a non-empty RefundTransactionId is present; for example, null or "" gives
    /// false. It is excluded from JSON and has no protobuf member, so receivers recompute it.
    /// </summary>
    [JsonIgnore]
    public bool IsSuccessful => !string.IsNullOrEmpty(RefundTransactionId);

    public override Version GetDtoVersion()
    {
        return new Version(1, 2);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        // The single sub-version is the gift card model's own DTO version.
        yield return GiftCard.GetDtoVersion();
    }
}
