/*
 * Reports how one notification dispatch ended: its dispatch id and idempotency key, tenant and
 * outlet, the aggregate type and id, the template, the channel, a status, the attempt number, an
 * optional failure reason and the completion time. It derives from BaseEvent and reports DTO
 * version 1.0 with no sub-versions. Both JSON libraries bind through the full constructor, while
 * protobuf-net starts from the parameterless one and fills the private setters.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Notifications;

[ProtoContract]
public class NotificationOutcomeEvent : BaseEvent
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public NotificationOutcomeEvent(
        Guid dispatchId,
        string idempotencyKey,
        Guid tenantId,
        Guid outletId,
        NotificationAggregateTypes aggregateType,
        Guid aggregateId,
        string templateKey,
        NotificationChannels channel,
        string status,
        int attempt,
        string? failureReason,
        DateTime completedAt)
    {
        DispatchId = dispatchId;
        IdempotencyKey = idempotencyKey;
        TenantId = tenantId;
        OutletId = outletId;
        AggregateType = aggregateType;
        AggregateId = aggregateId;
        TemplateKey = templateKey;
        Channel = channel;
        Status = status;
        Attempt = attempt;
        FailureReason = failureReason;
        CompletedAt = completedAt;
    }

    public NotificationOutcomeEvent() { }

    [ProtoMember(1)]
    public Guid DispatchId { get; private set; }

    [ProtoMember(2)]
    public string IdempotencyKey { get; private set; }

    [ProtoMember(3)]
    public Guid TenantId { get; private set; }

    [ProtoMember(4)]
    public Guid OutletId { get; private set; }

    [ProtoMember(5)]
    public NotificationAggregateTypes AggregateType { get; private set; }

    [ProtoMember(6)]
    public Guid AggregateId { get; private set; }

    [ProtoMember(7)]
    public string TemplateKey { get; private set; }

    [ProtoMember(8)]
    public NotificationChannels Channel { get; private set; }

    /// <summary>
    /// Status is a free-form string, not an enum, so producer and consumer must agree on its exact
    /// values.
    /// </summary>
    [ProtoMember(9)]
    public string Status { get; private set; }

    [ProtoMember(10)]
    public int Attempt { get; private set; }

    /// <summary>
    /// Nullable, so an outcome can carry no failure reason at all.
    /// </summary>
    [ProtoMember(11)]
    public string? FailureReason { get; private set; }

    [ProtoMember(12)]
    public DateTime CompletedAt { get; private set; }

    /// <summary>
    /// Fixed at 1.0, and GetSubVersions adds none because the members are plain values and enums,
    /// not versioned DTOs.
    /// </summary>
    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
