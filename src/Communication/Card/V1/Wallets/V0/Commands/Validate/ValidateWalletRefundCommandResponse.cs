/*
 * Reply wrapping the WalletRefundValidityModel result of the refund check, null on the
 * serializer's instance until tag 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;

[ProtoContract]
public class ValidateWalletRefundCommandResponse(WalletRefundValidityModel walletRefundValidity)
{
    private ValidateWalletRefundCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public WalletRefundValidityModel WalletRefundValidity { get; private set; } = walletRefundValidity;
}
