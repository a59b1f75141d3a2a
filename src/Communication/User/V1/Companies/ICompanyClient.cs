/*
 * Client-side abstraction for creating a company under a tenant and for adding or updating a
 * company's link to an external integration.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies;

public interface ICompanyClient
{
    /// <summary>
    /// allowDuplicates is a required flag; invoiceEmail and companyAddress use value types while
    /// phone number and country code stay strings.
    /// </summary>
    Task<CreateCompanyCommandResponse> CreateCompanyAsync(Guid tenantId, string name, string businessNumber, EmailAddress invoiceEmail
        , GeneralAddress companyAddress, string countryCode, string emailDomain, string phoneNumber
        , string companyReference, string gLN, CompanyIntegrationModel companyIntegration, bool allowDuplicates
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    /// <summary>
    /// Takes both a company id and an integration id, plus the integration type and an external id
    /// string.
    /// </summary>
    Task<AddOrUpdateIntegrationCommandResponse> AddOrUpdateIntegrationAsync(Guid companyId, Guid integrationId
        , IntegrationTypes integrationType, string externalId
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
