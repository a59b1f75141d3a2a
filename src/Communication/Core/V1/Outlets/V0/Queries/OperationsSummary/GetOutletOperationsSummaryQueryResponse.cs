/*
 * Result of the operations-summary query: one entry per outlet and the time the data was read.
 * Outlets starts as an empty list, and the constructor swaps a null argument for an empty list.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;

[ProtoContract]
public class GetOutletOperationsSummaryQueryResponse()
{
    public GetOutletOperationsSummaryQueryResponse(List<OutletOperationsSummaryModel> outlets, DateTime readAt) : this()
    {
        Outlets = outlets ?? [];
        ReadAt = readAt;
    }

    [ProtoMember(1)]
    public List<OutletOperationsSummaryModel> Outlets { get; set; } = [];

    [ProtoMember(2)]
    public DateTime ReadAt { get; set; }
}
