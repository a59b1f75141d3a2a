/*
 * Reply listing WalletModel values after the discount update; an empty list writes no entries, so
 * a receiver may get null.
 */
using Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.UpdateDiscount;

[ProtoContract]
public class UpdateDiscountWalletCommandResponse(List<WalletModel> wallets)
{
    private UpdateDiscountWalletCommandResponse() : this(default!)
    {
    }

    [ProtoMember(1)]
    public List<WalletModel> Wallets { get; private set; } = wallets;
}
