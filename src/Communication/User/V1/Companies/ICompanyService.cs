/*
 * gRPC contract for company creation and integration add-or-update; each method takes one command
 * and an optional CallContext, mirroring the two ICompanyClient calls.
 */
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create;

using ProtoBuf.Grpc;

using System.ServiceModel;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies;

[ServiceContract(Name = CoreConstants.Grpc.Services.Companies.Company_v1)]
public interface ICompanyService
{
    ValueTask<CreateCompanyCommandResponse> CreateCompanyAsync(CreateCompanyCommand command
        , CallContext context = default);
    ValueTask<AddOrUpdateIntegrationCommandResponse> AddOrUpdateIntegrationAsync(AddOrUpdateIntegrationCommand command
        , CallContext context = default);
}
