/*
 * Gives callers two gRPC company operations: creating a company and adding or updating an
 * integration. Each method follows the same steps. It builds the matching command object and
 * creates a fresh ICompanyService proxy on the channel held by BaseClient. It then awaits the call
 * inside ExecuteWithErrorHandlingAsync. The call context comes from GetCallContext, using the
 * correlation id provider, the caller's token and a timeout fixed at construction.
 */
using Microsoft.Extensions.Options;
using Serilog;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.AddOrUpdateIntegration;
using Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies
{
    public class CompanyClient : BaseClient, ICompanyClient
    {
        private readonly TimeSpan _timeout;

        public CompanyClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
        {
            // Options.TimeOut counts seconds; for example, 15 gives both operations a 15-second
            // deadline. It is read once, here.
            _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
        }

        public async Task<CreateCompanyCommandResponse> CreateCompanyAsync(Guid tenantId, string name, string businessNumber, Shared.ValueObjects.EmailAddress invoiceEmail, GeneralAddress companyAddress, string countryCode, string emailDomain, string phoneNumber, string companyReference, string gLN, V0.Commands.CompanyIntegrationModel? companyIntegration, bool allowDuplicates, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
        {
            // Passes companyIntegration and allowDuplicates explicitly, so the constructor's
            // defaults of null and false apply only to other callers.
            var command = new CreateCompanyCommand(tenantId, name, businessNumber, invoiceEmail, companyAddress, countryCode, emailDomain, phoneNumber, companyReference, gLN, companyIntegration, allowDuplicates);
            // A proxy is created for each call; nothing is cached on the client besides the
            // timeout.
            var companyService = _grpcChannel.CreateGrpcService<ICompanyService>();

            return await ExecuteWithErrorHandlingAsync(async () =>
            {
                return await companyService.CreateCompanyAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
        }

        public async Task<AddOrUpdateIntegrationCommandResponse> AddOrUpdateIntegrationAsync(Guid companyId, Guid integrationId, IntegrationTypes integrationType, string externalId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
        {
            // The externalId argument becomes the command's ExternalCompanyId.
            var command = new AddOrUpdateIntegrationCommand(companyId, integrationId, integrationType, externalId);
            var companyService = _grpcChannel.CreateGrpcService<ICompanyService>();

            return await ExecuteWithErrorHandlingAsync(async () =>
            {
                return await companyService.AddOrUpdateIntegrationAsync(command, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
        }
    }
}
