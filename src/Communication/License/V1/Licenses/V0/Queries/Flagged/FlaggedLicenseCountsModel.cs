/*
 * Counts of expiring, expired, expired-but-in-use and registration-failed licenses for one scope,
 * plus an optional NextExpiry time.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class FlaggedLicenseCountsModel
{
    [ProtoMember(1)]
    public int ExpiringCount { get; set; }

    [ProtoMember(2)]
    public int ExpiredCount { get; set; }

    [ProtoMember(3)]
    public int ExpiredInUseCount { get; set; }

    [ProtoMember(4)]
    public int RegistrationFailedCount { get; set; }

    [ProtoMember(5)]
    public DateTime? NextExpiry { get; set; }
}
