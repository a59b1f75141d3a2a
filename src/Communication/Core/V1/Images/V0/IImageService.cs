/*
 * gRPC contract for image details of an entity; the client counterpart returns Task while this
 * side returns ValueTask.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0.Queries.Details;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Images.V0;

[ServiceContract(Name = CoreConstants.Grpc.Services.Images.Image_v1)]
public interface IImageService
{
    ValueTask<DetailEntityImagesQueryResponse> GetEntityImageDetailsAsync(DetailEntityImagesQuery query
        , CallContext context = default);
}
