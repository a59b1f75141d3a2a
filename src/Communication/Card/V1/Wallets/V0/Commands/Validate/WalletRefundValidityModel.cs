/*
 * Refund-check outcome as a flag plus an error model; the type does not tie Error to IsValid, so
 * readers should test both.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;

[ProtoContract]
public class WalletRefundValidityModel(bool isValid, WalletValidityErrorModel error)
{
    private WalletRefundValidityModel() : this(default, default!)
    {
    }

    [ProtoMember(1)]
    public bool IsValid { get; private set; } = isValid;

    [ProtoMember(2)]
    public WalletValidityErrorModel Error { get; private set; } = error;
}
