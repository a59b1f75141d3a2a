/*
 * Paging request for the tenant-and-outlet listing: Offset and Limit, with ExcludeDeleted false
 * unless set.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;

[ProtoContract]
public class ListTenantsWithOutletsQuery
{
    public const int DefaultLimit = 500;
    public const int MaxLimit = 5000;

    public ListTenantsWithOutletsQuery()
    {

    }

    /// <summary>
    /// Values are stored as given; DefaultLimit and MaxLimit are not applied here, so a caller
    /// passing limit 0 sends 0.
    /// </summary>
    public ListTenantsWithOutletsQuery(int offset, int limit, bool excludeDeleted = false)
    {
        Offset = offset;
        Limit = limit;
        ExcludeDeleted = excludeDeleted;
    }


    [ProtoMember(1)]
    public int Offset { get; set; }
    [ProtoMember(2)]
    public int Limit { get; set; }
    [ProtoMember(3)]
    public bool ExcludeDeleted { get; set; }
}
