/*
 * Carries the answer to AnyGiftCardQuery as a single boolean in protobuf-net field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Queries.AnyGiftCard;

[ProtoContract]
public class AnyGiftCardQueryResponse
{
    public AnyGiftCardQueryResponse(bool anyGiftCard)
    {
        AnyGiftCard = anyGiftCard;
    }

    private AnyGiftCardQueryResponse()
    {
    }

    [ProtoMember(1)] public bool AnyGiftCard { get; private set; }
}
