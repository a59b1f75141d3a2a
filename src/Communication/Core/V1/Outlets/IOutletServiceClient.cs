/*
 * Client-side abstraction for the outlet operations summary, taking the contract's query object
 * directly plus a correlation provider and cancellation token instead of a CallContext.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;
using Weltetor.Wildcat.Shared.Services;

using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets;

public interface IOutletServiceClient
{
    Task<GetOutletOperationsSummaryQueryResponse> GetOutletOperationsSummaryAsync(GetOutletOperationsSummaryQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
