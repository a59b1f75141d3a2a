/*
 * Reply to the create-payment command wrapping a CreatePaymentWalletInfo; PaymentInfo is null on
 * the serializer's instance until tag 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.CreatePayment;

[ProtoContract]
public class CreatePaymentWalletCommandResponse(CreatePaymentWalletInfo paymentInfo)
{
    private CreatePaymentWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public CreatePaymentWalletInfo PaymentInfo { get; private set; } = paymentInfo;
}
