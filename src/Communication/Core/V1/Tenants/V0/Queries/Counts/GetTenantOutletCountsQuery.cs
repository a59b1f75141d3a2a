/*
 * Asks for tenant and outlet counts over a number of days; the parameterless constructor leaves
 * Days at 0, and nothing here applies DefaultDays or MaxDays.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;

[ProtoContract]
public class GetTenantOutletCountsQuery
{
    public const int DefaultDays = 30;
    public const int MaxDays = 366;

    public GetTenantOutletCountsQuery()
    {
    }

    public GetTenantOutletCountsQuery(int days)
    {
        Days = days;
    }

    [ProtoMember(1)]
    public int Days { get; set; }
}
