/*
 * gRPC contract that receives accounting details as a single command and returns no response body.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations.Update;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations;

[ServiceContract(Name = CoreConstants.Grpc.Services.Integrations.Integration_v1)]
public interface IIntegrationService
{
    /// <summary>
    /// A plain ValueTask result means callers learn only success or failure.
    /// </summary>
    ValueTask UpdateAccountingDetailsAsync(UpdateAccountingDetailsCommand command
        , CallContext context = default);
}
