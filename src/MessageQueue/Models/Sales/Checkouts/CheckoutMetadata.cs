/*
 * Carries one metadata entry of a checkout as a message contract. Reference, Type and Metadata are
 * plain strings whose content this class neither parses nor checks.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

[ProtoContract]
public class CheckoutMetadata : IMessageQueueDto
{
    [JsonConstructor]
    public CheckoutMetadata(Guid id, DateTime created, DateTime modified, string reference, string type, bool isSystem, string metadata)
    {
        Id = id;
        Created = created;
        Modified = modified;
        Reference = reference;
        Type = type;
        IsSystem = isSystem;
        Metadata = metadata;
    }
    
    // ReSharper disable once UnusedMember.Local
    private CheckoutMetadata()
    {
    }

    /// <summary>
    /// Tags 1 to 7 define the wire layout. A false IsSystem is its type's default, so protobuf-net
    /// may leave it out, and it reads back the same.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public DateTime Created { get; set; }
    [ProtoMember(3)] public DateTime Modified { get; set; }
    [ProtoMember(4)] public string Reference { get; set; }
    [ProtoMember(5)] public string Type { get; set; }
    [ProtoMember(6)] public bool IsSystem { get; set; }
    [ProtoMember(7)] public string Metadata { get; set; }

    /// <summary>
    /// 2.0 Initial version.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(2, 0);
    }
}
