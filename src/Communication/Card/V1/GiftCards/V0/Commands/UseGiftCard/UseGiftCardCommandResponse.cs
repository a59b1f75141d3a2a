/*
 * Reply to a gift card payment. Its single field wraps a UseGiftCardInfo holding the transaction
 * id returned by the service.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;

[ProtoContract]
public class UseGiftCardCommandResponse
{
    public UseGiftCardCommandResponse(UseGiftCardInfo useGiftCardInfo)
    {
        UseGiftCardInfo = useGiftCardInfo;
    }

    private UseGiftCardCommandResponse()
    {
    }

    [ProtoMember(1)]
    public UseGiftCardInfo UseGiftCardInfo { get; private set; }
}
