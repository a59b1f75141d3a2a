/*
 * Holds one metadata record for a check: a reference, a type label, a system flag and a payload
 * kept as a single string. Nothing here parses or validates that payload. The version is fixed at
 * 1.0.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

[ProtoContract]
public class CheckMetadata : IMessageQueueDto, IVersionableDto
{
    [JsonConstructor]
    public CheckMetadata(
        Guid id,
        DateTime created,
        DateTime modified,
        string reference,
        string type,
        bool isSystem,
        string metadata
    )
    {
        Id = id;
        Created = created;
        Modified = modified;
        Reference = reference;
        Type = type;
        IsSystem = isSystem;
        Metadata = metadata;
    }

    /// <summary>
    /// The constructor is private, so outside code must use the full constructor. Only a serializer
    /// able to reach non-public constructors, such as protobuf-net, can create an empty instance.
    /// </summary>
    private CheckMetadata() { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public string Reference { get; set; }

    [ProtoMember(5)]
    public string Type { get; set; }

    [ProtoMember(6)]
    public bool IsSystem { get; set; }

    [ProtoMember(7)]
    public string Metadata { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
