using Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport;

/// <summary>
/// The wire name is fixed here and is independent of the C# namespace.
/// </summary>
[ServiceContract(Name = "Weltetor.Wildcat.Communication.Archive.V1.SkatteverketReport.ISkatteverketReportService")]
public interface ISkatteverketReportService
{

    /// <summary>
    /// Gets the list of audit logs for the given query.
    /// </summary>
    /// <param name="query"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    ValueTask<AuditLogsQueryResponse> GetAuditLogs(AuditLogsQuery query, CallContext context = default);
}
