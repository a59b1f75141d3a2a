/*
 * Reply to a refund validity check. Its only field, number 1, wraps the
 * GiftCardRefundValidityModel that holds the verdict and any error detail.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;

[ProtoContract]
public class ValidateGiftCardRefundCommandResponse
{
    public ValidateGiftCardRefundCommandResponse(GiftCardRefundValidityModel giftCardRefundValidity)
    {
        GiftCardRefundValidity = giftCardRefundValidity;
    }

    private ValidateGiftCardRefundCommandResponse()
    {
    }

    [ProtoMember(1)] public GiftCardRefundValidityModel GiftCardRefundValidity { get; private set; }
}
