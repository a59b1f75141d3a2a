/*
 * Reply to the top-up confirmation, reusing TopUpWalletInfo; its parameterless constructor is
 * public, so callers can also create it with TopUpInfo null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.TopUp.ConfirmTopUp;

[ProtoContract]
public class ConfirmTopUpWalletCommandResponse(TopUpWalletInfo topUpInfo)
{
    public ConfirmTopUpWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public TopUpWalletInfo TopUpInfo { get; private set; } = topUpInfo;
}
