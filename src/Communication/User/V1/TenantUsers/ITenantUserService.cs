/*
 * gRPC contract that creates a tenant user from one command, named by the Users constant rather
 * than one for tenant users.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers;

[ServiceContract(Name = CoreConstants.Grpc.Services.Users.User_v1)]
public interface ITenantUserService
{
    ValueTask<CreateTenantUserCommandResponse> CreateTenantUserAsync(CreateTenantUserCommand command
        , CallContext context = default);
}
