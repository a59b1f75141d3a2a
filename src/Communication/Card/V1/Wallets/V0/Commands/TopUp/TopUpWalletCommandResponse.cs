/*
 * Reply to the top-up request, carrying the same TopUpWalletInfo type that the confirmation reply
 * returns.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp;

[ProtoContract]
public class TopUpWalletCommandResponse(TopUpWalletInfo topUpInfo)
{
    private TopUpWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public TopUpWalletInfo TopUpInfo { get; private set; } = topUpInfo;
}
