/*
 * gRPC contract returning an operations summary for outlets; its query and response types are
 * shared with the client abstraction IOutletServiceClient.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets;

[ServiceContract(Name = CoreConstants.Grpc.Services.Outlets.Outlets_v1)]
public interface IOutletService
{
    ValueTask<GetOutletOperationsSummaryQueryResponse> GetOutletOperationsSummaryAsync(GetOutletOperationsSummaryQuery query
        , CallContext context = default);
}
