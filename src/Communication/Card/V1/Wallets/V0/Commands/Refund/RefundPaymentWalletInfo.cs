/*
 * Refund result holding a single transaction ID string; it starts null on the serializer's
 * instance until tag 1 is read.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Refund;

[ProtoContract]
public class RefundPaymentWalletInfo(string transactionId)
{
    private RefundPaymentWalletInfo() : this(default!)
    {
    }

    [ProtoMember(1)]
    public string TransactionId { get; private set; } = transactionId;
}
