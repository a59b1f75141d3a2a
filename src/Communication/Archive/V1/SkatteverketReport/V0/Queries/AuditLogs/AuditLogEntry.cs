/*
 * One audit log record as sent over gRPC. It holds an id, a type and group, a timestamp and the
 * aggregate it concerns. It also carries optional outlet, client and user ids, a string payload,
 * and the legal name and serial of the license control unit. protobuf-net writes the eleven
 * properties under fixed field numbers 1 to 11, so renumbering or reusing a number breaks messages
 * exchanged with peers that use the current layout.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.AuditLogs;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;

[ProtoContract]
public class AuditLogEntry
{
    public AuditLogEntry()
    {
    }

    public AuditLogEntry(Guid id, 
        AuditLogTypes type, 
        AuditLogGroupTypes groupType, 
        DateTime timestamp, 
        Guid aggregateId,
        Guid? outletId,
        Guid? clientId,
        Guid? identityUserId, 
        string payload, 
        string licenseControlUnitLegalName, 
        string licenseControlUnitSerial)
    {
        Id = id;
        Type = type;
        GroupType = groupType;
        Timestamp = timestamp;
        AggregateId = aggregateId;
        OutletId = outletId;
        ClientId = clientId;
        IdentityUserId = identityUserId;
        Payload = payload;
        LicenseControlUnitLegalName = licenseControlUnitLegalName;
        LicenseControlUnitSerial = licenseControlUnitSerial;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    
    [ProtoMember(2)]
    public AuditLogTypes Type { get; set; }
    
    [ProtoMember(3)]
    public AuditLogGroupTypes GroupType { get; set; }
    
    [ProtoMember(4)]
    public DateTime Timestamp { get; set; }

    [ProtoMember(5)]
    public Guid AggregateId { get; set; }
    
    [ProtoMember(6)]
    public Guid? OutletId { get; set; }
    
    [ProtoMember(7)]
    public Guid? ClientId { get; set; }
    
    [ProtoMember(8)]
    public Guid? IdentityUserId { get; set; }
    
    /// <summary>
    /// Payload is an opaque string here; this type neither parses nor validates it.
    /// </summary>
    [ProtoMember(9)]
    public string Payload { get; set; }
    
    [ProtoMember(10)]
    public string LicenseControlUnitLegalName { get; set; }
    
    [ProtoMember(11)]
    public string LicenseControlUnitSerial { get; set; }
}
