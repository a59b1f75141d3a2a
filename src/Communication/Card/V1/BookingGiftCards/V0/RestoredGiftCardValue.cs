/*
 * Pairs a remaining Money amount with an optional end of validity; the public constructor is
 * marked for both Newtonsoft.Json and System.Text.Json, so JSON readers use it, while protobuf-net
 * uses the private one.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class RestoredGiftCardValue
{
    [Newtonsoft.Json.JsonConstructor] // Newtonsoft.Json
    [System.Text.Json.Serialization.JsonConstructor] // System.Text.Json
    public RestoredGiftCardValue(Money remainingAmount, DateTime? validUntil)
    {
        RemainingAmount = remainingAmount;
        ValidUntil = validUntil;
    }

    private RestoredGiftCardValue()
    {

    }

    [ProtoMember(1)]
    public Money RemainingAmount { get; private set; }

    [ProtoMember(2)]
    public DateTime? ValidUntil { get; private set; }
}
