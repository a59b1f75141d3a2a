using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Refund;

/// <summary>
/// Refund result that holds only the transaction id. Keep field number 1 stable for wire
/// compatibility.
/// </summary>
[ProtoContract]
public class RefundGiftCardGiftCardInfo
{
    public RefundGiftCardGiftCardInfo(string transactionId)
    {
        TransactionId = transactionId;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private RefundGiftCardGiftCardInfo()
    {
    }

    [ProtoMember(1)]
    public string TransactionId { get; private set; }
}
