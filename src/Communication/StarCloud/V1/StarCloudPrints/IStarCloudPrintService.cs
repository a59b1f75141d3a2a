/*
 * gRPC contract creating StarCloud prints from one command; its name comes from the Starcloud
 * constant, so changing that constant changes the service name both sides must agree on.
 */
using Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0.Commands.Create;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints;

[ServiceContract(Name = CoreConstants.Grpc.Services.Starcloud.Starcloud_v1)]
public interface IStarCloudPrintService
{
    ValueTask<CreateStarCloudPrintCommandResponse> CreateStarCloudPrintAsync(CreateStarCloudPrintCommand command
        , CallContext context = default);
}
