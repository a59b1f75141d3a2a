/*
 * Sends updated accounting settings for an outlet to a remote integration service over gRPC.
 * UpdateAccountingDetailsAsync packs the integration type, the tenant and outlet ids, and four
 * setting lists into one command. It then builds a proxy on the inherited channel and awaits the
 * call inside the base error-handling wrapper. The general TimeOut setting, read as seconds,
 * limits the call. No result is returned, so the caller only learns whether the task completes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations.Update;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations
{

    public class IntegrationClient : BaseClient, IIntegrationClient
    {
        private readonly TimeSpan _timeout;

        public IntegrationClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
        {
            _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);

        }

        /// <summary>
        /// حسابداری را به روز رسانی می کند
        /// </summary>
        public async Task UpdateAccountingDetailsAsync(IntegrationTypes type, Guid tenantId, Guid outletId, List<AccountSettingWayOfPaymentModel> wayOfPayments, List<AccountSettingModel> productGroups, List<AccountSettingModel> taxes, List<AccountSettingModel> fees, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
        {
            // All four lists go into the command as given, with no null replacement and no copying
            // here.
            var command = new UpdateAccountingDetailsCommand(
                type,
                tenantId,
                outletId,
                wayOfPayments,
                productGroups,
                taxes,
                fees
                );


            var integrationService = GrpcClientFactory.CreateGrpcService<IIntegrationService>(_grpcChannel);
            // The lambda returns no value, so the wrapper here only awaits the service call to
            // finish.
            await ExecuteWithErrorHandlingAsync(async () =>
            {
                await integrationService.UpdateAccountingDetailsAsync(command, GetCallContext(correlationIdProvider, _timeout,
                    cancellationToken));
            });
        }
    }
}
