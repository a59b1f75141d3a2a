/*
 * Asks for flagged licenses of the given tenants; MaxTenants, DefaultExpiringWithinDays and
 * MaxExpiringWithinDays are not applied here.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class ListFlaggedLicensesQuery
{
    public const int MaxTenants = 500;
    public const int DefaultExpiringWithinDays = 30;
    public const int MaxExpiringWithinDays = 366;

    public ListFlaggedLicensesQuery()
    {
        TenantIds = new List<Guid>();
    }

    /// <summary>
    /// A null tenant list becomes empty, and expiringWithinDays defaults to 0, not to
    /// DefaultExpiringWithinDays.
    /// </summary>
    public ListFlaggedLicensesQuery(List<Guid> tenantIds, int expiringWithinDays = 0)
    {
        TenantIds = tenantIds ?? new List<Guid>();
        ExpiringWithinDays = expiringWithinDays;
    }

    [ProtoMember(1)]
    public List<Guid> TenantIds { get; set; }

    [ProtoMember(2)]
    public int ExpiringWithinDays { get; set; }
}
