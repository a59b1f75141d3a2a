/*
 * Returns a reservation's checks as a list of summaries. A null argument and a message with no
 * entries both give an empty list.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Queries.ReservationChecks;

[ProtoContract]
public sealed class GetReservationChecksQueryResponse
{
    public GetReservationChecksQueryResponse(List<ReservationCheckSummary> checks)
    {
        Checks = checks ?? [];
    }

    private GetReservationChecksQueryResponse()
    {
        Checks = [];
    }

    [ProtoMember(1)]
    public List<ReservationCheckSummary> Checks { get; private set; }
}
