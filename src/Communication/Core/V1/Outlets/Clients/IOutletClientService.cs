/*
 * gRPC contract that accepts the command assigning a license to a virtual POS and replies with no
 * body.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients.VirtualPoses.V0.Commands.AssignLicense;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.Clients;

[ServiceContract(Name = CoreConstants.Grpc.Services.Clients.Client_v1)]
public interface IOutletClientService
{
    ValueTask AssignLicenseCommandAsync(AssignLicenseCommand command, CallContext context = default);
}
