/*
 * Carries one metadata entry of an order as a protobuf message: an Id, a reference, a type, a
 * system flag and the metadata text itself, which is passed through as a plain string and not
 * parsed here.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class OrderMetadataModel
{
    public OrderMetadataModel(
        Guid id,
        string reference,
        string type,
        bool isSystem,
        string metadata)
    {
        Id = id;
        Reference = reference;
        Type = type;
        IsSystem = isSystem;
        Metadata = metadata;
    }

    private OrderMetadataModel()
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
