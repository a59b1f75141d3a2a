/*
 * Exposes cuisine lookup as a gRPC code-first contract. The client passes a raw Guid array, while
 * this side receives a LookupCuisinesQuery message.
 */
using System.Threading.Tasks;
using ProtoBuf.Grpc;
using ServiceContractAttribute = System.ServiceModel.ServiceContractAttribute;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines
{
    [ServiceContract]
    public interface ICuisineService
    {
        ValueTask<LookupCuisinesQueryResponse> LookupAsync(
            LookupCuisinesQuery query,
            CallContext context = default
        );
    }
}
