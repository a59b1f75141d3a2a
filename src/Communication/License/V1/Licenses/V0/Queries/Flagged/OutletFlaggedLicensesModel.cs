/*
 * Flagged-license counts for one outlet; Counts starts as an all-zero model, so it is not null
 * after default construction or when a message omits it.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class OutletFlaggedLicensesModel
{
    public OutletFlaggedLicensesModel()
    {
        Counts = new FlaggedLicenseCountsModel();
    }

    [ProtoMember(1)]
    public Guid OutletId { get; set; }

    [ProtoMember(2)]
    public FlaggedLicenseCountsModel Counts { get; set; }
}
