/*
 * Client-side abstraction for listing integration errors, separate from the core namespace's
 * interface of the same name, which pushes accounting details instead.
 */
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;
using Weltetor.Wildcat.Shared.Services;

using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations;

public interface IIntegrationClient
{
    Task<ListIntegrationErrorsQueryResponse> ListIntegrationErrorsAsync(ListIntegrationErrorsQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
