using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations;

/// <summary>
/// Represents integration log data to and from publisher.
/// </summary>
/// <remarks>
/// If new member is added. Heavily depending on the context.
/// Version should be updated according to following rules:
/// E.g. Current version is 4.5:
///  - 4.6 - if the change is backward-compatible and could be released as a minor version
///  - 5.0 - if the change is breaking and consumers will be failing to parse messages
/// If new version is released, alter version override in <see cref="IntegrationLogTries.GetDtoVersion" />
/// </remarks>
[ProtoContract]
public class IntegrationLogTries : IMessageQueueDto
{
    public IntegrationLogTries(Guid id, TryResultTypes type, string? data, DateTime created, DateTime modified)
    {
        Id = id;
        Type = type;
        Data = data;
        Created = created;
        Modified = modified;
    }

    /// <summary>
    /// Required by protobuf-net to create the instance before filling members by tag.
    /// </summary>
    public IntegrationLogTries()
    {
    }

    /// <summary>
    /// Tags 1 to 5 identify each field on the wire and must keep their numbers.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public TryResultTypes Type { get; set; }
    [ProtoMember(3)] public string? Data { get; set; }
    [ProtoMember(4)] public DateTime Created { get; set; }
    [ProtoMember(5)] public DateTime Modified { get; set; }

    public Version GetDtoVersion()
    {
        // Versioned on its own, separate from the enclosing IntegrationLog.
        return new Version(1, 1);
    }
}
