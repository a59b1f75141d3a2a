/*
 * Asks a remote card-payment integration service over gRPC for a card token from a given terminal.
 * Its timeout comes from AdyenTerminalRequestTimeOut rather than the general TimeOut, so terminal
 * requests can be given a different limit. GetCardDetailAsync builds and validates the query,
 * creates a code-first proxy on the inherited channel, and runs the call in the base
 * error-handling wrapper.
 */
using System;
using Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Weltetor.Wildcat.Shared.Services;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations
{
    public class AdyenIntegrationClient : BaseClient, IAdyenIntegrationClient
    {
        private readonly TimeSpan _timeout;
        public AdyenIntegrationClient(IOptions<ClientOptions> options, ILogger logger) : base(options,logger)
        {
            // The setting is read as seconds, so 90 becomes a 90-second limit.
            _timeout = TimeSpan.FromSeconds(options.Value.AdyenTerminalRequestTimeOut);
        }

        public async Task<CardDetailAdyenIntegrationQueryResponse?> GetCardDetailAsync(Guid tenantId, Guid outletId, Guid terminalId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
        {
            // Throws ArgumentException before any proxy is created if tenantId, outletId or
            // terminalId is Guid.Empty.
            var request = new CardDetailAdyenIntegrationQuery(tenantId, outletId, terminalId);
            var adyenIntegrationService = GrpcClientFactory.CreateGrpcService<IAdyenIntegrationService>(_grpcChannel);
            return await ExecuteWithErrorHandlingAsync(async () =>
            {
                return await adyenIntegrationService.GetCardTokenAsync(request, GetCallContext(correlationIdProvider,
                _timeout, cancellationToken));
            });
        }

    }
}
