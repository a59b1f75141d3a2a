/*
 * Represents an express client registered to an outlet as a protobuf-net message for the queue. It
 * carries the client's key and type, optional printer and license links, control-unit data and a
 * test flag. It shares its shape and tag numbers with PosClient, except that it has no client
 * group id. The full constructor stores control-unit data through CopyOf, while the setters used
 * by deserialization assign directly.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.Clients.Expresses;

[ProtoContract]
public class ExpressClient : IMessageQueueDto
{
    public ExpressClient(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        string name,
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
        OutletClientType = outletClientType;
        ClientKey = clientKey;
        Deleted = deleted;
        PrinterId = printerId;
        LicenseId = licenseId;
        // The null-conditional call leaves ControlUnitData null when null is passed, and calls
        // CopyOf only otherwise.
        ControlUnitData = controlUnitData?.CopyOf();
        IsTestClient = isTestClient;
    }

    public ExpressClient()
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
    /// Tag 6 has no member in this class; it is the tag PosClient uses for OutletClientGroupId.
    /// </summary>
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
