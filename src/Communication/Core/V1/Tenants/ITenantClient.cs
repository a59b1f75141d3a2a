/*
 * Client-side abstraction for tenant queries: outlet counts of tenants and a list of tenants with
 * their outlets, each taking the contract's query object, a correlation provider and a
 * cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;
using Weltetor.Wildcat.Shared.Services;

using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants;

public interface ITenantClient
{
    Task<GetTenantOutletCountsQueryResponse> GetTenantOutletCountsAsync(GetTenantOutletCountsQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    Task<ListTenantsWithOutletsQueryResponse> ListTenantsWithOutletsAsync(ListTenantsWithOutletsQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
