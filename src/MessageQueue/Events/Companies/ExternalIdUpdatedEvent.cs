/*
 * Event announcing a company's external id for one integration, identified by integration id and
 * type, as protobuf fields 1 to 4. It reports DTO version 1.0 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Companies;

[ProtoContract]
public class ExternalIdUpdatedEvent : BaseEvent
{
    /// <summary>
    /// Newtonsoft.Json builds the event through this constructor because the property setters are
    /// private.
    /// </summary>
    [JsonConstructor]
    public ExternalIdUpdatedEvent(Guid integrationId, IntegrationTypes integrationType, Guid companyId, string? externalCompanyId)
    {
        IntegrationId = integrationId;
        IntegrationType = integrationType;
        CompanyId = companyId;
        ExternalCompanyId = externalCompanyId;
    }

    public ExternalIdUpdatedEvent() { }

    [ProtoMember(1)]
    public Guid IntegrationId { get; private set; }

    [ProtoMember(2)]
    public IntegrationTypes IntegrationType { get; private set; }

    [ProtoMember(3)]
    public Guid CompanyId { get; private set; }

    /// <summary>
    /// Nullable, so the event can carry an absent external id.
    /// </summary>
    [ProtoMember(4)]
    public string? ExternalCompanyId { get; private set; }

    public override Version GetDtoVersion()
    {
        return new Version(1, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        return Enumerable.Empty<Version>();
    }
}
