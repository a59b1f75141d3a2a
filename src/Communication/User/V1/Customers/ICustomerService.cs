/*
 * gRPC contract for the three customer operations, two commands and one query, each taking a
 * single message and an optional CallContext so protobuf-net.Grpc can map it as a unary call.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers;

[ServiceContract(Name = CoreConstants.Grpc.Services.Customers.Customer_v1)]
public interface ICustomerService
{
    ValueTask<CreateCustomerCommandResponse> CreateCustomerAsync(CreateCustomerCommand command
        , CallContext context = default);
    /// <summary>
    /// Returns the same response type as ICustomerClient.AssignCustomerGuestGroupAsync.
    /// </summary>
    ValueTask<AssignCustomerGuestGroupCommandResponse> AssignCustomerGuestGroupAsync
        (AssignCustomerGuestGroupCommand command, CallContext context = default);
    ValueTask<DetailListCustomersByTenantIdQueryResponse> DetailListCustomersByTenantIdAsync
        (DetailListCustomersByTenantIdQuery query, CallContext context = default);
}
