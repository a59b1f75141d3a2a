/*
 * Flagged-license result in two views: per-tenant count rollups with nested outlet rollups, and
 * the flat list of flagged licenses, stamped with ReadAt.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class ListFlaggedLicensesQueryResponse
{
    public ListFlaggedLicensesQueryResponse()
    {
        Tenants = new List<TenantFlaggedLicensesModel>();
        Licenses = new List<FlaggedLicenseModel>();
    }

    public ListFlaggedLicensesQueryResponse(
        List<TenantFlaggedLicensesModel> tenants,
        List<FlaggedLicenseModel> licenses,
        DateTime readAt)
    {
        // Null arguments become empty lists, matching the parameterless constructor, so both
        // collections start non-null.
        Tenants = tenants ?? new List<TenantFlaggedLicensesModel>();
        Licenses = licenses ?? new List<FlaggedLicenseModel>();
        ReadAt = readAt;
    }

    [ProtoMember(1)]
    public List<TenantFlaggedLicensesModel> Tenants { get; set; }

    [ProtoMember(2)]
    public List<FlaggedLicenseModel> Licenses { get; set; }

    [ProtoMember(3)]
    public DateTime ReadAt { get; set; }
}
