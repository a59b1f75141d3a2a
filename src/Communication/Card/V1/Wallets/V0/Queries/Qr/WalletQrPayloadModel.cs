/*
 * Holds the data for one wallet QR payment (amount, check and payment ids, checkout type, link and
 * QR code key) as a protobuf-net contract whose properties can be set only by the constructor or
 * the serializer.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Queries.Qr;

[ProtoContract]
public class WalletQrPayloadModel(int amount, string checkId, string paymentId, string checkoutType, string link, string qrCodeKey)
{
    /// <summary>
    /// Gives protobuf-net a parameterless way to build the object; default! only silences
    /// nullability warnings, so each string stays null when its field is absent from the payload.
    /// Amount is an int here, while WalletQrQuery carries a decimal.
    /// </summary>
    private WalletQrPayloadModel() : this(default, default!, default!, default!, default!, default!)
    {
    }

    [ProtoMember(1)]
    public int Amount { get; private set; } = amount;

    [ProtoMember(2)]
    public string CheckId { get; private set; } = checkId;

    [ProtoMember(3)]
    public string PaymentId { get; private set; } = paymentId;

    [ProtoMember(4)]
    public string CheckoutType { get; private set; } = checkoutType;

    [ProtoMember(5)]
    public string Link { get; private set; } = link;

    [ProtoMember(6)]
    public string QrCodeKey { get; private set; } = qrCodeKey;
}
