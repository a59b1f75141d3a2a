/*
 * Represents a point-of-sale client of an outlet as a protobuf-net message for the queue. It
 * carries the client's key and type, an optional client group, printer and license, control-unit
 * data and a test flag. Tags 1 to 13 match ExpressClient's field for field, with tag 6 here
 * holding the client group id, and both report version 2.4. Deserialization goes through the
 * parameterless constructor and public setters, so only the full constructor passes control-unit
 * data through CopyOf.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Clients.Poses;

[ProtoContract]
public class PosClient : IMessageQueueDto
{
    public PosClient(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        string name,
        Guid? outletClientGroupId,
        ClientTypes outletClientType,
        string clientKey,
        DateTime? deleted,
        Guid? printerId,
        Guid? licenseId,
        ControlUnitData? controlUnitData,
        bool isTestClient)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Name = name;
        OutletClientGroupId = outletClientGroupId;
        OutletClientType = outletClientType;
        ClientKey = clientKey;
        Deleted = deleted;
        PrinterId = printerId;
        LicenseId = licenseId;
        // CopyOf runs only when an instance is passed; a null argument leaves the property null.
        ControlUnitData = controlUnitData?.CopyOf();
        IsTestClient = isTestClient;
    }

    public PosClient()
    {
        // Needed for protobuf serialization
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
     
    // Default
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    
    [ProtoMember(4)]
    public Guid OutletId { get; set; }
    
    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    /// A null value is omitted from the payload and reads back as null.
    /// </summary>
    [ProtoMember(6)]
    public Guid? OutletClientGroupId { get; set; }

    [ProtoMember(7)]
    public ClientTypes OutletClientType { get; set; }

    [ProtoMember(8)]
    public string ClientKey { get; set; }
    
    [ProtoMember(9)]
    public DateTime? Deleted { get; set; }
    
    [ProtoMember(10)]
    public Guid? PrinterId { get; set; }
    
    [ProtoMember(11)]
    public Guid? LicenseId { get; set; }
    
    [ProtoMember(12)]
    public ControlUnitData? ControlUnitData { get; set; }
    
    [ProtoMember(13)]
    public bool IsTestClient { get; set; }

    public Version GetDtoVersion() => new(2,4);
}
