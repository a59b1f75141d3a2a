/*
 * Error detail from a refund validity check: an error code and a reason text, as protobuf-net
 * fields 1 and 2. Both properties are get-only and are set in the constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;

[ProtoContract]
public class GiftCardValidityErrorModel
{
    public GiftCardValidityErrorModel(string errorCode, string invalidReason)
    {
        ErrorCode = errorCode;
        InvalidReason = invalidReason;
    }

    private GiftCardValidityErrorModel()
    {
    }

    [ProtoMember(1)]
    public string ErrorCode { get; }

    [ProtoMember(2)]
    public string InvalidReason { get; }
}
