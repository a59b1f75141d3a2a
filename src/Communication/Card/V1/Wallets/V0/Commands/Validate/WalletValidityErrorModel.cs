/*
 * Error detail for a wallet check, pairing an error code string with a reason text; both are
 * declared non-nullable yet start null on the serializer's instance.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.Wallets.V0.Commands.Validate;

[ProtoContract]
public class WalletValidityErrorModel(string errorCode, string invalidReason)
{
    private WalletValidityErrorModel() : this(default!, default!)
    {
    }

    [ProtoMember(1)]
    public string ErrorCode { get; private set; } = errorCode;

    [ProtoMember(2)]
    public string InvalidReason { get; private set; } = invalidReason;
}
