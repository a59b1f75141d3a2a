/*
 * Counts result: the same EntityCountsModel shape once for tenants and once for outlets, plus the
 * From and CountedAt times.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;

[ProtoContract]
public class GetTenantOutletCountsQueryResponse
{
    /// <summary>
    /// Leaves Tenants and Outlets null until they are set or filled by deserialization.
    /// </summary>
    public GetTenantOutletCountsQueryResponse()
    {
    }

    public GetTenantOutletCountsQueryResponse(
        EntityCountsModel tenants,
        EntityCountsModel outlets,
        DateTime from,
        DateTime countedAt)
    {
        Tenants = tenants;
        Outlets = outlets;
        From = from;
        CountedAt = countedAt;
    }

    [ProtoMember(1)]
    public EntityCountsModel Tenants { get; set; }

    [ProtoMember(2)]
    public EntityCountsModel Outlets { get; set; }

    [ProtoMember(3)]
    public DateTime From { get; set; }

    [ProtoMember(4)]
    public DateTime CountedAt { get; set; }
}
