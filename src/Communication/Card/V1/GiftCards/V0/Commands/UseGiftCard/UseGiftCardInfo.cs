/*
 * Holds the transaction id string that the service returns for a gift card payment, as
 * protobuf-net field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;

[ProtoContract]
public class UseGiftCardInfo
{
    public UseGiftCardInfo(string transactionId)
    {
        TransactionId = transactionId;
    }

    private UseGiftCardInfo()
    {
    }

    [ProtoMember(1)]
    public string TransactionId { get; private set; }
}
