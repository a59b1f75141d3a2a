/*
 * Reply to the refund command wrapping a RefundPaymentWalletInfo, which is null on the
 * serializer's instance until tag 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Refund;

[ProtoContract]
public class RefundPaymentWalletCommandResponse(RefundPaymentWalletInfo paymentInfo)
{
    private RefundPaymentWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public RefundPaymentWalletInfo PaymentInfo { get; private set; } = paymentInfo;
}
