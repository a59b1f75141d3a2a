/*
 * Client for the tenant gRPC service: each method builds a code-first service proxy over the
 * channel inherited from BaseClient and sends one query with a call context made from the
 * correlation id provider, the stored timeout and the cancellation token. The returned task comes
 * from the base class's ExecuteWithErrorHandlingAsync wrapping that call.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants;

public class TenantClient : BaseClient, ITenantClient
{
    /// <summary>
    /// Read once from the options' TimeOut as seconds; a TimeOut of 15 gives a 15-second span
    /// passed to every call context.
    /// </summary>
    private readonly TimeSpan _timeout;

    public TenantClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public Task<GetTenantOutletCountsQueryResponse> GetTenantOutletCountsAsync(
        GetTenantOutletCountsQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // A fresh proxy is created on each call from the shared _grpcChannel field.
        var service = _grpcChannel.CreateGrpcService<ITenantService>();
        return ExecuteWithErrorHandlingAsync(async () =>
            await service.GetTenantOutletCountsAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }

    public Task<ListTenantsWithOutletsQueryResponse> ListTenantsWithOutletsAsync(
        ListTenantsWithOutletsQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var service = _grpcChannel.CreateGrpcService<ITenantService>();
        return ExecuteWithErrorHandlingAsync(async () =>
            await service.ListTenantsWithOutletsAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
