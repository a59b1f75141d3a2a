/*
 * Pages audit log entries for one outlet out of the archive service over gRPC, filtered by client
 * ids, time window and log types. Each call packs the arguments into an AuditLogsQuery and creates
 * a code-first proxy on the inherited channel. It then runs the call inside the base error
 * handling, with the correlation id, timeout and cancellation token.
 */
using ProtoBuf.Grpc.Client;
using Serilog;
using Microsoft.Extensions.Options;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;
using Weltetor.Wildcat.Shared.AuditLogs;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;

public class SkatteverketReportClient : BaseClient,
    ISkatteverketReportClient
{
    private readonly TimeSpan _timeout;

    public SkatteverketReportClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async ValueTask<AuditLogsQueryResponse> GetAuditLogs(Guid outletId, List<Guid> clientIds,
        DateTime startTime, DateTime endTime, List<AuditLogTypes> types, DateTime? afterTimestamp, Guid? afterId, int take,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        // take sets how many entries one page holds, and afterTimestamp with afterId tell the
        // service where the previous page stopped.
        var query = new AuditLogsQuery(outletId, clientIds, startTime, endTime, types, afterTimestamp, afterId, take);

        var archiveService = GrpcClientFactory.CreateGrpcService<ISkatteverketReportService>(_grpcChannel);

        return await this.ExecuteWithErrorHandlingAsync(async () => 
        {
            var reportEntriesResponse =
                await archiveService.GetAuditLogs(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken));

            return reportEntriesResponse;
        });
    }
}
