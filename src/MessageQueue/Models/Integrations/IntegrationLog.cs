using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.IntegrationLogs;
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
/// If a new version is released, alter version override in <see cref="IntegrationLog.GetDtoVersion" />
/// </remarks>
[ProtoContract]
public class IntegrationLog : IMessageQueueDto
{
    public IntegrationLog(Guid id, Guid tenantId, Guid integrationId, string identifier, IntegrationLogEntityTypes entityType, Charges charge, DateTime? scheduled, Directions direction, TryResultTypes? latestTryType, DateTime? latestTryTimestamp, string? externalId, string? additionalReference, bool isDisabled, int triesCount, DateTime created, DateTime modified, List<IntegrationLogTries> tries)
    {
        Id = id;
        TenantId = tenantId;
        IntegrationId = integrationId;
        Identifier = identifier;
        EntityType = entityType;
        Charge = charge;
        Scheduled = scheduled;
        Direction = direction;
        LatestTryType = latestTryType;
        LatestTryTimestamp = latestTryTimestamp;
        ExternalId = externalId;
        AdditionalReference = additionalReference;
        IsDisabled = isDisabled;
        Tries = tries;
        TriesCount = triesCount;
        Created = created;
        Modified = modified;
    }

    /// <summary>
    /// Needed by protobuf-net to build the object before members are set from the stream.
    /// </summary>
    public IntegrationLog()
    {
    }

    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public Guid TenantId { get; set; }
    [ProtoMember(3)] public Guid IntegrationId { get; set; }
    [ProtoMember(4)] public string Identifier { get; set; }
    [ProtoMember(5)] public IntegrationLogEntityTypes EntityType { get; set; }
    [ProtoMember(6)] public Charges Charge { get; set; }
    [ProtoMember(7)] public DateTime? Scheduled { get; set; }
    [ProtoMember(8)] public Directions Direction { get; set; }
    [ProtoMember(9)] public TryResultTypes? LatestTryType { get; set; }
    [ProtoMember(10)] public DateTime? LatestTryTimestamp { get; set; }
    [ProtoMember(11)] public string? ExternalId { get; set; }
    [ProtoMember(12)] public string? AdditionalReference { get; set; }
    [ProtoMember(13)] public bool IsDisabled { get; set; }
    /// <summary>
    /// After deserialization Tries may be null rather than empty when no tries were sent, so
    /// readers should check before iterating.
    /// </summary>
    [ProtoMember(14)] public List<IntegrationLogTries> Tries { get; set; }
    /// <summary>
    /// TriesCount is carried separately from Tries and is not derived from the list here, so the
    /// two can differ.
    /// </summary>
    [ProtoMember(15)] public int TriesCount { get; set; }
    [ProtoMember(16)] public DateTime Created { get; set; }
    [ProtoMember(17)] public DateTime Modified { get; set; }

    public Version GetDtoVersion()
    {
        // Bump to 1.2 for a compatible addition, 2.0 for a breaking change.
        return new Version(1, 1);
    }
}
