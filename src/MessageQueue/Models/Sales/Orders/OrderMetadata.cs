/*
 * Carries one metadata entry of an order: a reference, a free-text type, a system flag and the
 * metadata body as a single string, plus an id and timestamps. Newtonsoft binds JSON through the
 * annotated constructor. Protobuf tags 1 to 7 follow its parameters.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using System.Diagnostics.CodeAnalysis;
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using ProtoBuf;

#endregion

[ProtoContract]
public class OrderMetadata : IMessageQueueDto
{
    [JsonConstructor]
    public OrderMetadata(
        Guid id,
        DateTime created,
        DateTime modified,
        string reference,
        string type,
        bool isSystem,
        string metadata)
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
    /// Gives a serializer a parameterless way to create the object, leaving every property at its
    /// default. The attribute only suppresses analyzer rule CA1515.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1515:Consider making public types internal")]
    private OrderMetadata()
    { }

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

    /// <summary>
    /// The body is an opaque string; nothing here parses or validates it.
    /// </summary>
    [ProtoMember(7)]
    public string Metadata { get; set; }

    public Version GetDtoVersion() => new(1, 0);
}
