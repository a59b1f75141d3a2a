/*
 * Client for the integration gRPC service with a single call: it creates a code-first proxy on the
 * base class channel and sends the error listing query through ExecuteWithErrorHandlingAsync, with
 * a call context built from the correlation id provider, timeout and cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations.V0.Queries.Errors;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Integration.V1.Integrations;

public class IntegrationClient : BaseClient, IIntegrationClient
{
    /// <summary>
    /// Options TimeOut converted from seconds once, at construction.
    /// </summary>
    private readonly TimeSpan _timeout;

    public IntegrationClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public Task<ListIntegrationErrorsQueryResponse> ListIntegrationErrorsAsync(
        ListIntegrationErrorsQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var service = _grpcChannel.CreateGrpcService<IIntegrationService>();
        return ExecuteWithErrorHandlingAsync(async () =>
            await service.ListIntegrationErrorsAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
