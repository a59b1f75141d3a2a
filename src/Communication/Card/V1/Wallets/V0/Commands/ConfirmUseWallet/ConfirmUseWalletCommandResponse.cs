/*
 * Reply to the confirm-use command; the public constructor leaves FailureCode null, which is also
 * what arrives when the sender set none.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.ConfirmUseWallet;

[ProtoContract]
public class ConfirmUseWalletCommandResponse(string? failureCode)
{
    public ConfirmUseWalletCommandResponse() : this(default)
    {
    }

    [ProtoMember(1)]
    public string? FailureCode { get; private set; } = failureCode;
}
