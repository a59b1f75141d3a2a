/*
 * Records who performed an audited action, through an optional user id and an optional control
 * unit name and serial. It is an immutable value object with protobuf tags, a JSON constructor,
 * copying and equality components.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class AuditLogMetadata : ValueObject<AuditLogMetadata?>
{
    /// <summary>
    /// Only the user id must be passed, and it may still be null; the other two default to null.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public AuditLogMetadata(Guid? identityUserId, string? licenseControlUnitLegalName = null, string? licenseControlUnitSerial = null)
    {
        IdentityUserId = identityUserId;
        LicenseControlUnitLegalName = licenseControlUnitLegalName;
        LicenseControlUnitSerial = licenseControlUnitSerial;
    }
    private AuditLogMetadata()
    {
    }
    [ProtoMember(tag: 1)]
    public Guid? IdentityUserId { get; private set; }
    [ProtoMember(tag: 2)]
    public string? LicenseControlUnitLegalName { get; private set; }
    [ProtoMember(tag: 3)]
    public string? LicenseControlUnitSerial { get; private set; }

    public override AuditLogMetadata CopyOf() => new(IdentityUserId, LicenseControlUnitLegalName, LicenseControlUnitSerial);

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return IdentityUserId;
        yield return LicenseControlUnitLegalName;
        yield return LicenseControlUnitSerial;
    }
}
