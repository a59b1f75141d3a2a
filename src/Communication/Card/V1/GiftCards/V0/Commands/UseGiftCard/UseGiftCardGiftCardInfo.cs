/*
 * Protobuf-net message carrying a single transaction identifier, set through the public
 * constructor or by deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;

[ProtoContract]
public class UseGiftCardGiftCardInfo
{
    public UseGiftCardGiftCardInfo(string transactionId)
    {
        TransactionId = transactionId;
    }

    /// <summary>
    /// Lets protobuf-net create an empty instance before it fills TransactionId during
    /// deserialization.
    /// </summary>
    private UseGiftCardGiftCardInfo() { }

    [ProtoMember(1)]
    public string TransactionId { get; private set; }
}
