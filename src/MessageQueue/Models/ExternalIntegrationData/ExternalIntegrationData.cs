/*
 * Carries one tenant's external integration record over the queue: a type, an external id and, for
 * the Fortnox case, the stored token data in FortnoxData. It reports itself as version 1.1.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Models.ExternalIntegrationData.Fortnox;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.ExternalIntegrationData;

[ProtoContract]
public class ExternalIntegrationData : IMessageQueueDto
{
    public ExternalIntegrationData(Guid id, Guid tenantId, IntegrationTypes type, string externalId, FortnoxData fortnoxData, DateTime created, DateTime modified)
    {
        Id = id;
        TenantId = tenantId;
        Type = type;
        ExternalId = externalId;
        FortnoxData = fortnoxData;
        Created = created;
        Modified = modified;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid TenantId { get; set; }

    [ProtoMember(3)]
    public IntegrationTypes Type { get; set; }

    [ProtoMember(4)]
    public string ExternalId { get; set; }

    [ProtoMember(5)]
    public FortnoxData FortnoxData { get; set; }

    /// <summary>
    /// Created and Modified have no ProtoMember tag, so protobuf serialization leaves them out. An
    /// instance read from protobuf keeps DateTime.MinValue in both.
    /// </summary>
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }

    public ExternalIntegrationData()
    {
    }

    public Version GetDtoVersion() => new(1, 1);
}
