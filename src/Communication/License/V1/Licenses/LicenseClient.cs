/*
 * Client for the license gRPC service: ListFlaggedLicensesAsync creates a code-first proxy on the
 * inherited channel and forwards the query, with a call context from the correlation id provider,
 * the stored timeout and the cancellation token, through ExecuteWithErrorHandlingAsync.
 */
using Weltetor.Wildcat.Shared.Communication.License.V1.Licenses.V0.Queries.Flagged;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;

namespace Weltetor.Wildcat.Shared.Communication.License.V1.Licenses;

public class LicenseClient: BaseClient, ILicenseClient
{
    private readonly TimeSpan _timeout;

    public LicenseClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // TimeOut is read as seconds, so 10 becomes a 10-second timeout.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public Task<ListFlaggedLicensesQueryResponse> ListFlaggedLicensesAsync(ListFlaggedLicensesQuery query, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var service = _grpcChannel.CreateGrpcService<ILicenseService>();
        return ExecuteWithErrorHandlingAsync(async () => await service.ListFlaggedLicensesAsync(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken)));
    }
}
