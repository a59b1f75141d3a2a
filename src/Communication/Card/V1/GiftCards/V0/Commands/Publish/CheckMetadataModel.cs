/*
 * A metadata entry attached to a check: an id, a reference, a type name, an IsSystem flag and the
 * metadata itself as a string. Like the other check models it cannot be changed after
 * construction, except by protobuf-net, which uses the private empty constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

[ProtoContract]
public class CheckMetadataModel
{
    public CheckMetadataModel(Guid id, string reference, string type, bool isSystem, string metadata)
    {
        Id = id;
        Reference = reference;
        Type = type;
        IsSystem = isSystem;
        Metadata = metadata;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private CheckMetadataModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public string Reference { get; private set; }

    [ProtoMember(3)]
    public string Type { get; private set; }

    [ProtoMember(4)]
    public bool IsSystem { get; private set; }

    [ProtoMember(5)]
    public string Metadata { get; private set; }
}
