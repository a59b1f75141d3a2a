/*
 * Fetches SAF-T events and basics for one outlet and published date range from the archive service
 * over gRPC. Each call builds the query and creates a code-first proxy on the channel inherited
 * from BaseClient. It then runs the call inside the base error handling, with a call context
 * carrying the correlation id, timeout and cancellation token.
 */
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport;

public class SaftReportClient : BaseClient,
    ISaftReportClient
{
    private readonly TimeSpan _timeout;

    public SaftReportClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // TimeOut is read as seconds and converted once, so every call from this instance uses the
        // same timeout.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async ValueTask<SaftEventsQueryResponse> GetSaftEvents(Guid outletId, DateTime publishedStartDate, DateTime publishedEndDate,
        IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var query = new SaftEventsQuery(outletId, publishedStartDate, publishedEndDate);

        var archiveService = GrpcClientFactory.CreateGrpcService<ISaftEventService>(_grpcChannel);
        
        return await this.ExecuteWithErrorHandlingAsync(async () => 
        {
            return await archiveService.GetSaftEvents(query, GetCallContext(correlationIdProvider, _timeout, cancellationToken));
        });
    }
}
