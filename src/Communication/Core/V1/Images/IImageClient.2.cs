/*
 * Client-side abstraction for loading image details of an entity, taking the same query type as
 * the image service contract plus a correlation provider and cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;
using Weltetor.Wildcat.Shared.Services;

using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images;

public interface IImageClient
{
    Task<DetailEntityImagesQueryResponse> GetEntityImageDetailsAsync(DetailEntityImagesQuery query
        , IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
