/*
 * Client-side abstraction that lists flagged licenses, forwarding the contract's query object with
 * a correlation provider and cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;
using Weltetor.Wildcat.Shared.Services;

using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;

public interface ILicenseClient
{
    Task<ListFlaggedLicensesQueryResponse> ListFlaggedLicensesAsync(ListFlaggedLicensesQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
