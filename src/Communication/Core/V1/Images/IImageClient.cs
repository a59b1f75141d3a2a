/*
 * Contract for fetching image details for a media entity type. The caller supplies the correlation
 * id provider and cancellation token on each call.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;
using Weltetor.Wildcat.Shared.Services;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images
{
    public interface IImageClient
    {
        Task<DetailEntityImagesQueryResponse> GetEntityImageDetailsAsync(DetailEntityImagesQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
    }
}
