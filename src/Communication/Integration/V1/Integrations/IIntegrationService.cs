/*
 * gRPC contract for listing integration errors; it lives in the Integration namespace and shares
 * its simple name with the core accounting contract, so imports decide which one is meant.
 */
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations;

[ServiceContract(Name = CoreConstants.Grpc.Services.Integrations.Integration_v1)]
public interface IIntegrationService
{
    ValueTask<ListIntegrationErrorsQueryResponse> ListIntegrationErrorsAsync(ListIntegrationErrorsQuery query
        , CallContext context = default);
}
