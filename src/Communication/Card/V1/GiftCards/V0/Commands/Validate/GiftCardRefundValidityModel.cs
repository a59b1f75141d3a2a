/*
 * Answer to a refund validity check. IsValid carries the verdict, and Error carries a
 * GiftCardValidityErrorModel with a code and a reason.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;

[ProtoContract]
public class GiftCardRefundValidityModel
{
    public GiftCardRefundValidityModel(
        bool isValid,
        GiftCardValidityErrorModel error)
    {
        IsValid = isValid;
        Error = error;
    }

    private GiftCardRefundValidityModel()
    {
    }

    [ProtoMember(1)]
    public bool IsValid { get; private set; }

    [ProtoMember(2)]
    public GiftCardValidityErrorModel Error { get; private set; }
}
