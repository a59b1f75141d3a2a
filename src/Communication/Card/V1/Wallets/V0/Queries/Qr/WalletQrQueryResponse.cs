/*
 * Reply to a wallet QR query: WalletQrQueryResponse wraps one WalletQrQueryInfo, which holds a
 * payload model, the QR code as raw bytes and a QR text string.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Queries.Qr;

[ProtoContract]
public class WalletQrQueryInfo(WalletQrPayloadModel payload, byte[] qrCode, string qrText)
{
    private WalletQrQueryInfo() : this(default!, default!, default!)
    {
    }

    [ProtoMember(1)]
    public WalletQrPayloadModel Payload { get; private set; } = payload;

    /// <summary>
    /// Written as a single length-prefixed bytes field; a null array writes nothing and leaves the
    /// property null.
    /// </summary>
    [ProtoMember(2)]
    public byte[] QrCode { get; private set; } = qrCode;

    [ProtoMember(3)]
    public string QrText { get; private set; } = qrText;
}

[ProtoContract]
public class WalletQrQueryResponse(WalletQrQueryInfo qrInfo)
{
    private WalletQrQueryResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public WalletQrQueryInfo QrInfo { get; private set; } = qrInfo;
}
