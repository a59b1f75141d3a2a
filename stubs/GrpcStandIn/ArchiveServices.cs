// Stand-in for the archive service's SAF-T and Skatteverket report contracts.
using System.Reflection;
using ProtoBuf.Grpc;
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;
using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;

namespace GrpcStandIn;

public class SaftEventService : ISaftEventService
{
    // Nothing is archived here, so the range holds no events.
    public ValueTask<SaftEventsQueryResponse> GetSaftEvents(SaftEventsQuery query, CallContext context = default)
        => ValueTask.FromResult(new SaftEventsQueryResponse(new List<SaftEvent>(), new List<SaftBasic>()));
}

public class SkatteverketReportService : ISkatteverketReportService
{
    // One entry per requested type, at the start of the range, for the outlet asked about.
    public ValueTask<AuditLogsQueryResponse> GetAuditLogs(AuditLogsQuery query, CallContext context = default)
    {
        var entries = (query.Types ?? new()).Take(query.Take).Select(t => new AuditLogEntry(Guid.NewGuid(), t,
            typeof(AuditLogTypes).GetField(t.ToString())!.GetCustomAttribute<GroupType>()!.Group, query.StartTime, query.OutletId,
            query.OutletId, query.ClientIds?.FirstOrDefault(), null, "{}", "", "")).ToList();
        return ValueTask.FromResult(new AuditLogsQueryResponse(entries, entries.Count));
    }
}
