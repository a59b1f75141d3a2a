using MediatR;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Refund;

/// <summary>
/// Reply to a refund. Field 1 is the only field on the wire.
/// </summary>
[ProtoContract]
public class RefundGiftCardCommandResponse
{
    public RefundGiftCardCommandResponse(RefundGiftCardGiftCardInfo paymentInfo)
    {
        PaymentInfo = paymentInfo;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private RefundGiftCardCommandResponse()
    {
    }

    /// <summary>
    /// This setter is public, unlike the private setters on the request, so callers can replace the
    /// info after construction.
    /// </summary>
    [ProtoMember(1)]
    public RefundGiftCardGiftCardInfo PaymentInfo { get; set; }
}
