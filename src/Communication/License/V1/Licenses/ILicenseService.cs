/*
 * gRPC contract for the flagged license query; its ValueTask result should be awaited once and not
 * stored for reuse.
 */
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;

[ServiceContract(Name = CoreConstants.Grpc.Services.Licenses.License_v1)]
public interface ILicenseService
{
    ValueTask<ListFlaggedLicensesQueryResponse> ListFlaggedLicensesAsync(ListFlaggedLicensesQuery query
        , CallContext context = default);
}
