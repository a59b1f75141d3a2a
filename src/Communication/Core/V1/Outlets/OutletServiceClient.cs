/*
 * Fetches the operations summary for a set of outlets over code-first gRPC, using the same pattern
 * as VirtualPosClient. A proxy is created per call on the channel from BaseClient, and the call
 * context carries the correlation id, the timeout read once at construction, and the cancellation
 * token. The call runs inside the base error wrapper.
 */
using Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;
using Weltetor.Wildcat.Shared.Services;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets;

public class OutletServiceClient : BaseClient, IOutletServiceClient
{
    private readonly TimeSpan _timeout;

    public OutletServiceClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public Task<GetOutletOperationsSummaryQueryResponse> GetOutletOperationsSummaryAsync(GetOutletOperationsSummaryQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var service = GrpcClientFactory.CreateGrpcService<IOutletService>(_grpcChannel);
        // The wrapper's task is returned without awaiting here; the response and any error reach
        // the caller through that task.
        return ExecuteWithErrorHandlingAsync(async () =>
        {
            return await service.GetOutletOperationsSummaryAsync(query, GetCallContext(correlationIdProvider,_timeout, cancellationToken));
        });
    }
}
