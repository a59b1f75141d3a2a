/*
 * Client-side call for the SAF-T events of one outlet between a start and an end date, passing
 * plain arguments plus a correlation-id provider and a cancellation token.
 */
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport;

public interface ISaftReportClient
{
    ValueTask<SaftEventsQueryResponse> GetSaftEvents(Guid outletId, DateTime startDate, DateTime endDate, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken);
}
