/*
 * Wraps the per-reservation amounts returned for a batch amount query.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationAmounts;

[ProtoContract]
public sealed class ReservationCheckAmountsQueryResponse
{
    public ReservationCheckAmountsQueryResponse(List<ReservationCheckAmount> amounts)
    {
        Amounts = amounts ?? [];
    }

    private ReservationCheckAmountsQueryResponse()
    {
        // protobuf-net writes nothing for an empty repeated field. Starting with an empty list
        // means such a response reads as empty, not null.
        Amounts = [];
    }

    [ProtoMember(1)]
    public List<ReservationCheckAmount> Amounts { get; private set; }
}
