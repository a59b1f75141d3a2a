/*
 * One flagged license with its ids, status, end date, renewal setting, control-unit registration
 * status, optional client id, a list of outlet ids and three boolean flags filled by the sender.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

[ProtoContract]
public class FlaggedLicenseModel
{
    public FlaggedLicenseModel()
    {
        // Keeps OutletIds non-null after deserializing a license with no outlets.
        OutletIds = new List<Guid>();
    }

    [ProtoMember(1)]
    public Guid LicenseId { get; set; }

    [ProtoMember(2)]
    public string? Name { get; set; }

    [ProtoMember(3)]
    public Guid TenantId { get; set; }

    [ProtoMember(4)]
    public Guid LicensePoolId { get; set; }

    [ProtoMember(5)]
    public Guid LicenseTypeId { get; set; }

    [ProtoMember(6)]
    public LicenseStatus Status { get; set; }

    [ProtoMember(7)]
    public DateTime? EndDate { get; set; }

    [ProtoMember(8)]
    public bool RenewYearly { get; set; }

    [ProtoMember(9)]
    public LicenseControlUnitRegistrationStatus ControlUnitRegistrationStatus { get; set; }

    [ProtoMember(10)]
    public Guid? ClientId { get; set; }

    [ProtoMember(11)]
    public List<Guid> OutletIds { get; set; }

    /// <summary>
    /// IsExpiring, IsExpired and HasRegistrationFailure are stored values, not derived from Status
    /// or EndDate in this class.
    /// </summary>
    [ProtoMember(12)]
    public bool IsExpiring { get; set; }

    [ProtoMember(13)]
    public bool IsExpired { get; set; }

    [ProtoMember(14)]
    public bool HasRegistrationFailure { get; set; }
}
