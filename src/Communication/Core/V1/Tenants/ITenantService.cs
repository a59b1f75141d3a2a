/*
 * gRPC contract for the two tenant queries; method names and types match the client abstraction
 * one to one, with CallContext in place of the correlation provider and token.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants;

[ServiceContract(Name = CoreConstants.Grpc.Services.Tenants.Tenant_v1)]
public interface ITenantService
{
    ValueTask<GetTenantOutletCountsQueryResponse> GetTenantOutletCountsAsync(GetTenantOutletCountsQuery query
        , CallContext context = default);
    ValueTask<ListTenantsWithOutletsQueryResponse> ListTenantsWithOutletsAsync(ListTenantsWithOutletsQuery query
        , CallContext context = default);
}
