/*
 * Declares the caller-side cuisine lookup by an array of ids, with an IXCorrelationIdProvider and
 * a cancellation token alongside.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines
{
    public interface ICuisineClient
    {
        Task<LookupCuisinesQueryResponse> LookupAsync(Guid[] cuisineIds, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    }
}
