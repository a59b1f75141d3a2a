/*
 * Client-side audit-log query that returns the same AuditLogsQueryResponse as
 * ISkatteverketReportService, but takes the filters as plain arguments instead of an
 * AuditLogsQuery object.
 */
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;

public interface ISkatteverketReportClient
{
    /// <summary>
    /// Filters by outlet, client ids, a time window and log types; afterTimestamp and afterId may
    /// be null, and take is an int.
    /// </summary>
    ValueTask<AuditLogsQueryResponse> GetAuditLogs(
        Guid outletId,
        List<Guid> clientIds,
        DateTime startTime,
        DateTime endTime,
        List<AuditLogTypes> types,
        DateTime? afterTimestamp,
        Guid? afterId,
        int take,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken);
}
