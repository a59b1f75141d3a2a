/*
 * Top-up result with a transaction ID, a user string and a failure code; all three are declared
 * non-nullable but start null on the serializer's instance, and a sender's null leaves them null
 * after deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp;

[ProtoContract]
public class TopUpWalletInfo(string transactionId, string user, string failureCode)
{
    private TopUpWalletInfo() : this(default!, default!, default!)
    {
    }

    [ProtoMember(1)]
    public string TransactionId { get; private set; } = transactionId;

    [ProtoMember(2)]
    public string User { get; private set; } = user;

    [ProtoMember(3)]
    public string FailureCode { get; private set; } = failureCode;
}
