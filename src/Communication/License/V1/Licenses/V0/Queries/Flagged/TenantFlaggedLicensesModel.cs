/*
 * Flagged-license counts for one tenant plus per-outlet breakdowns; the constructor starts Counts
 * at all zeros and Outlets empty, so neither is null when a message omits them.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class TenantFlaggedLicensesModel
{
    public TenantFlaggedLicensesModel()
    {
        Counts = new FlaggedLicenseCountsModel();
        Outlets = new List<OutletFlaggedLicensesModel>();
    }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    [ProtoMember(2)]
    public FlaggedLicenseCountsModel Counts { get; set; }

    [ProtoMember(3)]
    public List<OutletFlaggedLicensesModel> Outlets { get; set; }
}
