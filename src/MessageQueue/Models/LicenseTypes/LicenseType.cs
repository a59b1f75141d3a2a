/*
 * Describes a license type as a protobuf-net message for the queue, pairing a name with the
 * ClientTypes value it applies to, plus deletion, creation and modification timestamps. The
 * parameterless constructor and public setters are what the deserializer uses to rebuild it.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LicenseTypes;

[ProtoContract]
public class LicenseType : IMessageQueueDto
{
    public LicenseType(
        Guid id,
        string name,
        ClientTypes clientType,
        DateTime? deleted,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        Name = name;
        ClientType = clientType;
        Deleted = deleted;
        Created = created;
        Modified = modified;
    }

    public LicenseType()
    {
        // Needed for protobuf serialization
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }

    /// <summary>
    /// Enum values are sent as their underlying integer, so renumbering ClientTypes members changes
    /// how stored messages read back.
    /// </summary>
    [ProtoMember(3)]
    public ClientTypes ClientType { get; set; }
    
    [ProtoMember(4)]
    public DateTime? Deleted { get; set; }
    
    // Default
    [ProtoMember(5)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(6)]
    public DateTime Modified { get; set; }
    
    public Version GetDtoVersion() => new(1,0);
}
