/*
 * Links a company to a record in an external integration by ExternalId, with all fields set once
 * in the constructor.
 */
using System.Text.Json.Serialization;

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies;

public class CompanyIntegration : IDto
{
    [JsonConstructor]
    public CompanyIntegration(Guid id, Guid? integrationId, string externalId, IntegrationTypes? integrationType)
    {
        Id = id;
        IntegrationId = integrationId;
        ExternalId = externalId;
        IntegrationType = integrationType;
    }

    public Guid Id { get; }
    /// <summary>
    /// IntegrationId and IntegrationType are nullable, so a link may carry only an external id.
    /// </summary>
    public Guid? IntegrationId { get; }
    public string ExternalId { get; }
    public IntegrationTypes? IntegrationType { get; }
}
