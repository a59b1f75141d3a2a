using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Integrations;

/// <summary>
/// Version 2.0 event carrying one integration and its logs. The protobuf field numbers 1 to 3 are
/// the wire contract and must not be renumbered.
/// </summary>
[ProtoContract]
public class IntegrationDetailEvent : BaseEvent
{
    public IntegrationDetailEvent(Guid integrationId, IntegrationTypes integrationType, List<IntegrationLog> integrationLogs)
    {
        IntegrationId = integrationId;
        IntegrationType = integrationType;
        IntegrationLogs = integrationLogs;
    }

    public IntegrationDetailEvent() { }

    [ProtoMember(1)]
    public Guid IntegrationId { get; set; }

    [ProtoMember(2)]
    public IntegrationTypes IntegrationType { get; set; }

    [ProtoMember(3)]
    public List<IntegrationLog> IntegrationLogs { get; set; }

    public override Version GetDtoVersion()
    {
        return new Version(2, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        // Only the first log's version is reported, so all logs are assumed to share one version.
        // An empty list reports no sub-version, and a null list throws when the sequence is enumerated.
        if (IntegrationLogs.Count > 0)
            yield return IntegrationLogs[0].GetDtoVersion();
    }
}
