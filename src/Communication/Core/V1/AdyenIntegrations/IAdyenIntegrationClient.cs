/*
 * Client-side abstraction for reading Adyen card details of one terminal, addressed by tenant,
 * outlet and terminal ids.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail;
using Weltetor.Wildcat.Shared.Services;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations;

public interface IAdyenIntegrationClient
{
    /// <summary>
    /// Takes plain ids and a correlation id provider, not the query object the service contract
    /// expects.
    /// </summary>
    Task<CardDetailAdyenIntegrationQueryResponse> GetCardDetailAsync(Guid tenantId, Guid outletId, Guid terminalId
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
