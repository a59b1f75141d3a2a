/*
 * Serializes a license record for the message queue with protobuf-net, linking it to its pool and
 * type through LicensePoolId and LicenseTypeId rather than embedding them. Alongside validity
 * dates, usage timestamps, status and monthly price, it carries optional control-unit data and a
 * registration status. The full constructor assigns each argument to the matching property one to
 * one. Deserialization instead goes through the parameterless constructor and the setters.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Licenses;

[ProtoContract]
public class License : IMessageQueueDto 
{
    public License(
        Guid id,
        string name,
        DateTime startDate,
        DateTime? endDate,
        DateTime? firstUsed,
        DateTime? lastUsed,
        LicenseStatus status,
        Money pricePerMonth,
        Guid licensePoolId,
        Guid licenseTypeId,
        DateTime? deleted,
        string deletedReason,
        DateTime? disabled,
        DateTime created,
        DateTime modified,
        ControlUnitData? controlUnitData,
        LicenseControlUnitRegistrationStatus controlUnitRegistrationStatus)
    {
        Id = id;
        Name = name;
        StartDate = startDate;
        EndDate = endDate;
        FirstUsed = firstUsed;
        LastUsed = lastUsed;
        Status = status;
        PricePerMonth = pricePerMonth;
        LicensePoolId = licensePoolId;
        LicenseTypeId = licenseTypeId;
        Deleted = deleted;
        DeletedReason = deletedReason;
        Disabled = disabled;
        Created = created;
        Modified = modified;
        // Stored as the passed reference, unlike the client messages, which pass it through CopyOf
        // first.
        ControlUnitData = controlUnitData;
        ControlUnitRegistrationStatus = controlUnitRegistrationStatus;
    }

    public License()
    {
        // Needed for protobuf serialization
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }
    
    [ProtoMember(3)]
    public DateTime StartDate { get; set; }
    
    /// <summary>
    /// Nullable dates such as EndDate and Disabled come back as null when not set, not as
    /// DateTime.MinValue.
    /// </summary>
    [ProtoMember(4)]
    public DateTime? EndDate { get; set; }
    
    [ProtoMember(5)]
    public DateTime? FirstUsed { get; set; }
    
    [ProtoMember(6)]
    public DateTime? LastUsed { get; set; }

    [ProtoMember(7)]
    public LicenseStatus Status { get; set; }
    
    [ProtoMember(8)]
    public Money PricePerMonth { get; set; }
    
    [ProtoMember(9)]
    public Guid LicensePoolId { get; set; }

    [ProtoMember(10)]
    public Guid LicenseTypeId { get; set; }

    [ProtoMember(11)]
    public DateTime? Deleted { get; set; }

    [ProtoMember(12)]
    public string DeletedReason { get; set; }

    [ProtoMember(13)]
    public DateTime? Disabled { get; set; }

    // Default
    [ProtoMember(14)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(15)]
    public DateTime Modified { get; set; }
    
    /// <summary>
    /// Tags 16 and 17 follow Created and Modified; the encoding relies on tag numbers, not
    /// declaration order, and a payload lacking these tags decodes with both properties at their
    /// defaults.
    /// </summary>
    [ProtoMember(16)]
    public ControlUnitData? ControlUnitData { get; set; }
    
    [ProtoMember(17)]
    public LicenseControlUnitRegistrationStatus ControlUnitRegistrationStatus { get; set; }
    
    public Version GetDtoVersion() => new(1,1);
}
